/*
 * Opens and closes a help guide panel beside the board and resizes the board's side margins to fit
 * it. Each enable resets State to Inactive and fills the guide text from the localized HelpGuide
 * entry when one exists. Each unhandled guide command then flips State, swaps which of the guide
 * button and guide panel is visible, applies the open or closed margin sizes, and marks the board
 * layout for rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using BRIREVAN.Events;
using BRIREVAN.Localization;
using BRIREVAN.Products;
using BRIREVAN.UI;

namespace BRIREVAN.Boards
{
    public class BoardGuide : EventHandler
    {
      public RectTransform rectTransformBoardLayout;
      public GameObject panelGuide;
      public LayoutElement layoutLeftMargin;
      public LayoutElement layoutRightMargin;
      public GameObject buttonGuide;
      public TMP_Text textGuide;

      /// <summary>
      /// Closed, both margins are 160; open, the left margin grows to 320 and the right shrinks to
      /// 15, moving the board away from the guide.
      /// </summary>
      int layoutLeftMargionClosed = 160;
      int layoutLeftMargionOpen = 320;
      int layoutRightMargionClosed = 160;
      int layoutRightMargionOpen = 15;
      /////////////////////////////////////////////////////////////////////////
      // Properties
      /////////////////////////////////////////////////////////////////////////
      public ScreenState State { get; set; }

      /////////////////////////////////////////////////////////////////////////
      // MonoBehavior extension
      /////////////////////////////////////////////////////////////////////////
      protected override void OnEnable()
      {
        Log.Debug(string.Format("BoardGuide.OnEnable()"));
        // Only State is reset here, not which objects are visible, so the first command after an
        // enable always takes the opening branch.
        State = ScreenState.Inactive;
        base.OnEnable();

        var localizedText = LocalizedTextIO.Text(LocalizationKey.HelpGuide, null);
        // With no localized entry, textGuide keeps whatever text it already had.
        if (localizedText != null)
        {
          textGuide.text = localizedText.Text;
        }
      }

      /////////////////////////////////////////////////////////////////////////
      // Subscribe / Unsubscribe events
      /////////////////////////////////////////////////////////////////////////
      public override void SubscribeEvents()
      {
        Log.Debug(string.Format("BoardGuide.SubscribeEvents() this={0}", this));
        Events.AddListener<BoardGuideCommandEvent>(OnBoardGuideCommand);
      }

      public override void UnsubscribeEvents()
      {
        Log.Debug(string.Format("BoardGuide.UnsubscribeEvents() this={0}", this));
        Events.RemoveListener<BoardGuideCommandEvent>(OnBoardGuideCommand);
      }

      /////////////////////////////////////////////////////////////////////////
      // Event handlers
      /////////////////////////////////////////////////////////////////////////
      protected virtual void OnBoardGuideCommand(BoardGuideCommandEvent e)
      {
      	Log.Debug(string.Format("BoardGuide.OnBoardGuideCommand({0}) State {1}", e, State));
        if (!e.Handled)
        {
          // Any state other than Active takes the opening branch.
          if (State == ScreenState.Active)
          {
          	Log.Debug(string.Format("BoardGuide.OnBoardGuideCommand({0}) closing guide, State {1}", e, State));
            buttonGuide.SetActive(true);
            panelGuide.SetActive(false);
            State = ScreenState.Inactive;
            
            // Both preferred width and preferred height get the same value on each margin.
            layoutLeftMargin.preferredWidth = layoutLeftMargionClosed;
            layoutLeftMargin.preferredHeight = layoutLeftMargionClosed;
            layoutRightMargin.preferredWidth = layoutRightMargionClosed;
            layoutRightMargin.preferredHeight = layoutRightMargionClosed;
	          // Marking for rebuild makes the layout system recompute at its next pass, so the new
	          // preferred sizes take effect.
	          LayoutRebuilder.MarkLayoutForRebuild(rectTransformBoardLayout);
          }
          else
          {
          	Log.Debug(string.Format("BoardGuide.OnBoardGuideCommand({0}) opening guide, State {1}", e, State));
            buttonGuide.SetActive(false);
            panelGuide.SetActive(true);
            State = ScreenState.Active;

            layoutLeftMargin.preferredWidth = layoutLeftMargionOpen;
            layoutLeftMargin.preferredHeight = layoutLeftMargionOpen;
            layoutRightMargin.preferredWidth = layoutRightMargionOpen;
            layoutRightMargin.preferredHeight = layoutRightMargionOpen;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransformBoardLayout);
          }
        }
      }
    }
}
