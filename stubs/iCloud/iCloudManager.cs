// Stand-in for Stan's Assets IOS Native iCloud (iOS only, not served by any registry): compile-only; it answers "not available" through its callbacks and stores nothing.
using System;
using UnityEngine;

public class SA_Error
{
    public SA_Error(int code, string description)
    {
        Code = code;
        Description = description;
    }

    public int Code { get; }

    public string Description { get; }
}

public class ISN_Result
{
    public ISN_Result(SA_Error error)
    {
        Error = error;
    }

    public bool IsSucceeded => Error == null;

    public SA_Error Error { get; }
}

public class iCloudData
{
    public iCloudData(string key, string stringValue)
    {
        this.key = key;
        this.stringValue = stringValue;
    }

    public string key { get; }

    public string stringValue { get; }

    public bool IsEmpty => string.IsNullOrEmpty(stringValue);
}

/// <summary>The iCloud key-value store; created on first use of Instance.</summary>
public class iCloudManager : MonoBehaviour
{
    private const int NotAvailable = 1;
    private const string NotAvailableText = "iCloud is not available on this platform";

    private static iCloudManager instance;

    public static event Action<ISN_Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;

    public static bool HasInstance => instance != null;

    public static iCloudManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("iCloudManager").AddComponent<iCloudManager>();
            }
            return instance;
        }
    }

    /// <summary>Initialisation is answered on the first frame: iCloud is not available.</summary>
    private void Start()
    {
        OnCloudInitAction?.Invoke(new ISN_Result(new SA_Error(NotAvailable, NotAvailableText)));
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>Not stored: iCloud is not available.</summary>
    public void setString(string key, string val)
    {
    }

    /// <summary>Not stored: iCloud is not available.</summary>
    public void setData(string key, byte[] val)
    {
    }

    /// <summary>Answers at once with empty data for the key.</summary>
    public void requestDataForKey(string key)
    {
        OnCloudDataReceivedAction?.Invoke(new iCloudData(key, null));
    }
}
