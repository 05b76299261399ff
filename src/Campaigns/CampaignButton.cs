/*
 * A UI button that hides itself when its campaign number is above Game.Campaign.Count, and whose
 * LoadCampaign selects that campaign by id through Game.SelectCampaign.
 */
namespace BRIREVAN.Campaigns {
  using UnityEngine;
  using UnityEngine.EventSystems;

  public class CampaignButton : BehaviourBase, IPointerEnterHandler, IPointerExitHandler {
    
    public int campaignNumber = 0;

    public CampaignButton() {
    }

    void OnEnable() {
      Log.Debug("CampaignButton.OnEnable()");

      // An unset number of 0 is only logged. It is not above the count, so the button still stays
      // active.
      if (campaignNumber < 1) {
        Log.Error("CampaignButton.OnEnable() campaignNumber is not set");
      }
      bool active = true;
      if (campaignNumber > Game.Campaign.Count) {
        active = false;
      }
      gameObject.SetActive(active);
    }

    public virtual void OnPointerEnter(PointerEventData eventData) {
    }

    public virtual void OnPointerExit(PointerEventData eventData) {
    }

    /// <summary>
    /// Selects the Campaign with this button's number
    /// </summary>
    public void LoadCampaign() {
      Log.Debug("CampaignButton.LoadCampaign()");
      // For example, campaignNumber 2 gives id "C2", the id form that CampaignFactory switches on.
      string id = "C" + campaignNumber;
      Game.SelectCampaign(id);
    }

  }
}
