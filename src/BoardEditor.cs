/*
 * Swaps a panel for an editor prefab and back. Each game editor display event toggles between the
 * two: if no prefab exists, it hides panelToReplace and creates the "BoardEditor" prefab under
 * this object at the panel's scale; if one exists, it destroys it, shows the panel again and frees
 * unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using BRIREVAN.Events;
using BRIREVAN.Events.GameEditor;
using BRIREVAN.Localization;
using BRIREVAN.Products;

namespace BRIREVAN
{
    public class BoardEditor : EventHandler
    {
      public RectTransform panelToReplace;

      private RectTransform rectTransform;

      /////////////////////////////////////////////////////////////////////////
      // Constructors
      /////////////////////////////////////////////////////////////////////////
      public BoardEditor() { }

      /////////////////////////////////////////////////////////////////////////
      // Properties
      /////////////////////////////////////////////////////////////////////////
      public GameObject Prefab { get; set; }

      /////////////////////////////////////////////////////////////////////////
      // Subscribe / Unsubscribe events
      /////////////////////////////////////////////////////////////////////////
      public override void SubscribeEvents()
      {
        Log.Debug(string.Format("BoardEditor.SubscribeEvents()"));
      }

      public override void UnsubscribeEvents()
      {
        Log.Debug(string.Format("BoardEditor.UnsubscribeEvents()"));
      }

      /////////////////////////////////////////////////////////////////////////
      // Event Handlers
      /////////////////////////////////////////////////////////////////////////
      protected virtual void OnGameEditorDisplay(GameEditorDisplayEvent e)
      {
        Log.Debug(string.Format("BoardEditor.OnGameEditorDisplay({0})", e));
        // Prefab doubles as the open or closed state, so a null value means the editor is hidden
        // and the next call opens it.
        if (Prefab == null)
        {
        	Load();
        }
        else
        {
          // Destroying immediately and then nulling Prefab lets the next display event take the
          // load branch.
          DestroyImmediate(Prefab);
          Prefab = null;
          panelToReplace.gameObject.SetActive(true);
          // Runs after the destroy so the assets the prefab held are no longer referenced and can
          // be released.
          ApplicationHelper.UnloadUnusedAssets();
        }
      }

      protected virtual void Load()
      {
        panelToReplace.gameObject.SetActive(false);

        Prefab = Product.CreatePrefab("BoardEditor", this.gameObject, null);
        // Copies the panel's scale so the editor shows at the same size as the panel it replaces.
        Prefab.transform.localScale = panelToReplace.localScale;
        // As first sibling it is drawn before, and so behind, the other children of this object.
        Prefab.transform.SetAsFirstSibling();
      }
    }
}
