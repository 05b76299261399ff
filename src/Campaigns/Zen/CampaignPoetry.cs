/*
 * Keeps the list of poems for the Zen campaign, which poems are enabled (earned), and which poem
 * is current. The poem text comes from a localized resource, and the enabled flags and current
 * number come from a JSON string in Settings that is written again whenever the current poem
 * changes or becomes enabled. Every save also queues a CampaignPoetrySyncEvent for the cloud, and
 * incoming sync events merge enabled flags and the current poem back in. A LevelUp game state
 * followed by NewLevel earns a random poem. Setting Current enables that poem, saves it, and
 * raises CampaignPoetrySetCurrentEvent for the display code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

namespace BRIREVAN.Campaigns.Zen
{
    using BRIREVAN.Cloud;
    using BRIREVAN.Events;
    using BRIREVAN.Localization;

    /// <summary>
    /// Campaign poetry
    /// </summary>
    /// <remarks>
    /// Puz only!
    /// This is a Unity MonoBehaviour object addded to the Hierarchy at edit time
    /// as
    /// - project source build: PoetryData.prefab
    /// - project addon build: AddonCampaignPoetry.prefab
    /// </remarks>
    public class CampaignPoetry : EventHandler, IJsonSerializable, IResetable
    {
        /// <summary>
        /// Can request sync?
        /// </summary>
        private bool canRequestSync = true;

        /// <summary>
        /// Resource name including language code
        /// </summary>
        [NonSerialized]
        public string resourceName = "poetry";

        /// <summary>
        /// Poems
        /// </summary>
        public List<Poem> Poems { get; set; }

        /// <summary>
        /// Get enabled poems
        /// </summary>
        public List<Poem> EnabledPoems { get { return this.GetEnabledPoems(); } }

        /// <summary>
        /// Current
        /// </summary>
        private Poem current;

        /// <summary>
        /// Current
        /// </summary>
        public Poem Current { get { return this.GetCurrent(); } set { this.SetCurrent(value); } }

        /// <summary>
        /// Can earn a new poem
        /// </summary>
        /// <remarks>
        /// Cannot earn a new poem when <see cref="GameState.LevelUp"/> doesn't proceed to <see cref="GameState.NewLevel"/>
        /// </remarks>
        private bool canEarnNewPoem = false;

        /// <summary>
        /// Instance
        /// </summary>
        private static CampaignPoetry instance;

        /// <summary>
        /// Instance
        /// </summary>
        public static CampaignPoetry Instance
        {
            get
            {
                // The instance is found lazily through FindObjectOfType and cached. The getter
                // returns null when no CampaignPoetry object is in the scene, and callers check
                // for that.
                if (instance == null)
                {
                    Log.Debug($"CampaignPoetry.Instance.get looking for CampaignPoetry");
                    instance = (CampaignPoetry)FindObjectOfType(typeof(CampaignPoetry));
                }
                return instance;
            }
        }

        protected override void OnEnable()
        {
            Log.Debug($"CampaignPoetry.OnEnable() this={this}");

            // The order matters: the resource creates fresh Poem objects, Load then applies the
            // saved enabled flags and current poem on top of them, and only then is a cloud copy
            // requested.
            if (this.LoadFromResource(this.resourceName))
            {
                this.Load();

                //  Cloud sync
                CloudManager.Instance.RequestKey(CloudKey.CampaignPoetry);
            }
            else
            {
                Log.Error($"CampaignPoetry.OnEnable() failed to load resource={this.resourceName}");
            }

            base.OnEnable();
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        protected virtual void OnDestroy()
        {
            Log.Debug($"CampaignPoetry.OnDestroy() this={this}");
        }

        /// <summary>
        /// Subscribe events
        /// </summary>
        /// <css_category>Campaigns</css_category>
        public override void SubscribeEvents()
        {
            this.Events.AddListener<GameStateEvent>(OnGameState);
            this.Events.AddListener<CampaignPoetrySyncEvent>(OnSync);
            this.Events.AddListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            this.Events.AddListener<LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
        }

        /// <summary>
        /// Unsubscribe events
        /// </summary>
        /// <css_category>Campaigns</css_category>
        public override void UnsubscribeEvents()
        {
            this.Events.RemoveListener<GameStateEvent>(OnGameState);
            this.Events.RemoveListener<CampaignPoetrySyncEvent>(OnSync);
            this.Events.RemoveListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            this.Events.RemoveListener<LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
        }

        /// <summary>
        /// On language code event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnLanguageCodeChangeCommand(LanguageCodeChangeCommandEvent e)
        {
            if (e.Handled)
            {
                Log.Debug($"CampaignPoetry.OnLanguageCodeChangeCommand(e: {e})");
                // Refresh runs only after another handler has marked the language change as
                // handled. The this != null test is Unity's check for a destroyed object.
                if (this != null && this.enabled)
                {
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// On synchronization event
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>
        /// As we have no control over the order of message handler execution
        /// when multiple GameCenterMessageEvent(s) are queued we have to cater
        /// for the same event arriving more than once (and out of order)
        /// </remarks>
        protected virtual void OnSync(CampaignPoetrySyncEvent e)
        {
            Log.Debug($"CampaignPoetry.OnSync({e})");

            //  Handle new sync event
            foreach (int number in e.Status.Keys)
            {
                // Poem numbers that are not in the list are ignored, and poems that are missing
                // from e.Status keep their present enabled flag, so a sync never disables a poem
                // it does not name.
                Poem poem = this.Poems.FirstOrDefault(_p => _p.number == number);
                if (poem != null)
                {
                    //  Update this poem
                    Log.Debug($"CampaignPoetry.OnSync({e}) setting poem={poem} enabled");
                    poem.enabled = e.Status[number];
                }
            }

            //  Including new current...
            if (e.CurrentNumber > 0)
            {
                Log.Debug($"CampaignPoetry.OnSync() Poems.Count={this.Poems.Count}");
                // A CurrentNumber of 0 or less means the event names no current poem. When a
                // duplicate event arrives, the poem is already current and enabled, so SetCurrent
                // skips Save and does not queue another sync. It only raises the notification
                // again.
                Poem _current = this.Poems.FirstOrDefault(_p => _p.number == e.CurrentNumber);
                if (_current != null)
                {
                    Log.Debug($"CampaignPoetry.OnSync({e}) setting poem={_current} Current");
                    Current = _current;
                }
            }
        }

        /// <summary>
        /// On game controller destroy event
        /// </summary>
        /// <param name="e"></param>
        public void OnGameControllerDestroy(GameControllerDestroyEvent e)
        {
            Log.Debug($"CampaignPoetry.OnGameControllerDestroy({e}) [Cloud sync]");

            // Cloud
            if (this.canRequestSync)
            {
                // After a Reset, canRequestSync is false, so one controller destroy skips the
                // cloud request and turns the flag back on for the next one.
                CloudManager.Instance.RequestKey(CloudKey.CampaignPoetry);
            }
            else
            {
                Log.Debug($"CampaignPoetry.OnGameControllerDestroy({e}) [Cloud sync] canRequestSync==false, not requesting sync");
                this.canRequestSync = true;
            }
        }

        /// <summary>
        /// On game state
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.New:
                    break;
                case GameState.GameOver:
                    break;
                case GameState.LevelUp:
                    // Only a LevelUp followed by NewLevel earns a poem. For example, LevelUp,
                    // NewLevel earns one, but a NewLevel with no LevelUp before it earns nothing.
                    this.canEarnNewPoem = true;
                    break;
                case GameState.NewLevel:
                    if (this.canEarnNewPoem)
                    {
                        //  Earned a new poem
                        this.Random();
                    }

                    // Always reset this
                    this.canEarnNewPoem = false;
                    // The flag is cleared after every NewLevel, so a second NewLevel after one
                    // LevelUp does not earn another poem.
                    break;
            }
        }

        #region Save + load

        /// <summary>
        /// Save
        /// </summary>
        /// <css_category>Persistence</css_category>
        public void Save()
        {
            Log.Debug($"CampaignPoetry.Save()");

            // Stores the JSON under SettingsKey.Poetry and then queues a sync event built from the
            // same in-memory state, so the local copy and the cloud copy agree.
            var data = this.Serialize(prettyPrint: true);
            Settings.SetString(SettingsKey.Poetry, data);
            Settings.Save();

            //  Cloud
            var e = new CampaignPoetrySyncEvent(this);
            CloudManager.Instance.QueueMessage(e);
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <css_category>Persistence</css_category>
        public void Load()
        {
            Log.Debug($"CampaignPoetry.Load()");

            string json = Settings.GetString(SettingsKey.Poetry);
            // An empty setting means nothing was saved yet, so the poems keep the state the
            // resource gave them.
            if (json != String.Empty)
            {
                this.Deserialize(json);
            }
        }

        #endregion

        public LitJson.JsonWriter Writer(LitJson.JsonWriter writer)
        {
            // Only need status, not commentary
            var status = new Dictionary<string, bool>();
            // The output keys are poem numbers written as strings. For example, poems 1 and 2,
            // with only 2 enabled and current, give
            // {"status":{"1":false,"2":true},"currentNumber":2}.
            foreach (Poem poem in this.Poems)
            {
                status[poem.number.ToString()] = poem.enabled;
            }

            // The current field is read directly, not the Current property, so writing never picks
            // a default poem and never triggers a save. With no current poem, "currentNumber" is
            // left out.
            if (this.current == null)
            {
                var data = new { status = status, };
                JsonMapper.ToJson(data, writer);
            }
            else
            {
                var data = new { status = status, currentNumber = this.current.number, };
                JsonMapper.ToJson(data, writer);
            }

            return writer;
        }

        public string Serialize(bool prettyPrint = true)
        {
            Log.Debug($"CampaignPoetry.Serialize()");

            var writer = new JsonWriter() { PrettyPrint = prettyPrint, };
            writer = this.Writer(writer);
            return writer.ToString();
        }

        public bool Deserialize(string json)
        {
            Log.Debug($"CampaignPoetry.Deserialize({json}) this={this}");

            bool ok = false;
            try
            {
                JsonData data = JsonMapper.ToObject(json);
                if (data.Keys.Contains("status"))
                {
                    JsonData _status = data["status"];

                    foreach (string skey in _status.Keys)
                    {
                        // Each status key is parsed back into a poem number. A key that is not
                        // numeric throws, leaves the poems read so far already updated, and
                        // returns false.
                        int iKey = Int32.Parse(skey);
                        Poem poem = this.Poems.FirstOrDefault(_p => _p.number == iKey);
                        if (poem != null)
                        {
                            poem.enabled = (bool)_status[skey];
                        }
                    }

                    if (data.Keys.Contains("currentNumber"))
                    {
                        int number = (int)data["currentNumber"];
                        Poem _current = this.Poems.FirstOrDefault(p => p.number == number);
                        if (_current != null)
                        {
                            // Setting the field first means SetCurrent sees no change, so it saves
                            // only if this poem is not enabled, but it still raises the
                            // set-current notification.
                            this.current = _current;
                            this.Current = this.current;
                        }
                    }

                    ok = true;
                }
                else
                {
                    throw new InvalidOperationException("JSON data doesn't have 'status' key");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"CampaignPoetry.Deserialize() failed with {ex.ToString()}");
            }

            return ok;
        }

        /// <summary>
        /// Next
        /// </summary>
        /// <returns></returns>
        public Poem Next()
        {
            // Moves forward and wraps around. With 10 poems, Next from index 9 goes to index 10,
            // which becomes 0. When Current is null, reading it first selects the first poem.
            int index = this.Poems.IndexOf(this.Current) + 1;
            if (index >= this.Poems.Count)
            {
                index = 0;
            }
            this.Current = this.Poems[index];
            return this.Current;
        }

        /// <summary>
        /// Previous
        /// </summary>
        /// <returns></returns>
        public Poem Previous()
        {
            // Moves back and wraps around. With 10 poems, Previous from index 0 goes to -1, which
            // becomes 9.
            int index = this.Poems.IndexOf(this.Current) - 1;
            if (index < 0)
            {
                index = this.Poems.Count - 1;
            }
            this.Current = this.Poems[index];
            return this.Current;
        }

        #region IResetable

        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            Log.Debug($"CampaignPoetry.Reset() this={this}");

            // Stops the next controller-destroy event from requesting a cloud copy, which would
            // otherwise bring the cleared state back.
            this.canRequestSync = false;

            if (this.Poems != null)
            {
                foreach (var poem in this.Poems)
                {
                    poem.enabled = false;
                }
                // Setting Current to null makes SetCurrent choose the first poem, enable it and
                // save, so after a reset the first poem is current and enabled and all others are
                // disabled.
                this.Current = null;
            }
            else
            {
                // With no poems loaded, only the field is cleared, because SetCurrent needs a
                // non-empty list.
                this.current = null;
            }
        }

        #endregion

        /// <summary>
        /// Random
        /// </summary>
        /// <returns></returns>
        public Poem Random()
        {
            // Range(int, int) excludes its upper bound, so the index runs from 0 to Count - 1.
            // SetCurrent then enables the chosen poem and saves it.
            int index = UnityEngine.Random.Range(0, this.Poems.Count);

            if (index >= this.Poems.Count)
            {
                index = this.Poems.Count - 1;
            }
            this.Current = this.Poems[index];
            return this.Current;
        }

        // ---- Private

        /// <summary>
        /// Refresh
        /// </summary>
        private void Refresh()
        {
            if (this.LoadFromResource(this.resourceName))
            {
                this.Load();
            }
            else
            {
                Log.Error($"CampaignPoetry.Refresh() failed to load resource={this.resourceName}");
            }
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="filename"></param> 
        /// <returns></returns>
        private bool LoadFromResource(string filename)
        {
            Log.Debug($"CampaignPoetry.LoadFromResource({filename}) this={this}");

            // The list is replaced before the read, so when loading fails Poems is an empty list
            // rather than the previous poems.
            this.Poems = new List<Poem>();

            bool ok = false;
            try
            {
                string text = LocalizedTextIO.LoadRaw(filename);
                if (text != null)
                {
                    JsonData data = JsonMapper.ToObject(text);
                    JsonData poems = data["poems"];
                    for (int i = 0; i < poems.Count; ++i)
                    {
                        // Each element of the "poems" array is turned back into JSON text and
                        // parsed by the Poem(string) constructor.
                        text = poems[i].ToJson();
                        this.Poems.Add(new Poem(text));
                    }

                    ok = true;
                }
            }
            catch (Exception e)
            {
                Log.Error($"CampaignPoetry.LoadFromResource() failed with {e.ToString()}");
            }

            return ok;
        }

        /// <summary>
        /// Get current
        /// </summary>
        /// <returns></returns>
        private Poem GetCurrent()
        {
            if (this.current == null)
            {
                // The first read with no current poem picks the first poem and passes it through
                // the setter, which enables it, saves it and queues a sync. This throws when Poems
                // is empty.
                this.current = this.Poems.First();
                this.Current = this.current;
            }
            return this.current;
        }

        /// <summary>
        /// Set current
        /// </summary>
        /// <param name="value"></param>
        private void SetCurrent(Poem value)
        {
            Log.Debug($"CampaignPoetry.SetCurrent(value: {value}) this={this}");

            // A null value becomes the first poem. Writing the field here makes the change test
            // below depend only on whether that poem is enabled.
            if (value == null)
            {
                value = this.Poems.First();
                this.current = value;
            }

            // Saving happens only when the current poem changes or is not yet enabled, which keeps
            // repeated sets from writing and syncing again. The notification is raised in every
            // case.
            if (this.current != value || !this.current.enabled)
            {
                this.current = value;
                this.current.enabled = true;
                this.Save();
            }

            //  Notify
            this.Events.Raise(new CampaignPoetrySetCurrentEvent() { Poem = value });
        }

        /// <summary>
        /// Get enabled poems
        /// </summary>
        /// <returns></returns>
        protected List<Poem> GetEnabledPoems()
        {
            Log.Debug($"CampaignPoetry.GetEnabledPoems()");

            // Builds a new list on each call, so callers can change it without affecting Poems.
            var enabledPoems = this.Poems.Where(p => p.enabled == true).ToList();

            return enabledPoems;
        }
    }
}
