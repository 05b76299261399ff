/*
 * Fills a UI badge from an AchievementHandler. Assigning the handler property sets the title,
 * description, icon sprite, icon scale and percent text. Hidden achievements get a shared hidden
 * sprite and localized placeholder text at 0.8 scale. Completed ones get the achieved description
 * and the earned icon, and the rest get the unachieved description and the unearned icon.
 * Completed badges also run the FadeTo extension coroutine on their title, description and icon.
 */
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Achievements
{
  public class AchievementBadge : BehaviourBase
  {
    #region Fields
    [Tooltip("Child Image used to display the badge sprite icon")]
    public Image spriteImage;

    [Tooltip ("any achievement with the {hidden} set to true will use this sprite")]
    public Sprite spriteHidden;
    
    [Tooltip("The title of the achievement")]
    public TMP_Text title;

    [Tooltip("The description of the achievement")]
    public TMP_Text description;

    [Tooltip("The percent completed of the achievement... if {incremental}")]
    public TMP_Text percentCompleted;

    private AchievementHandler achievementHandler;

    #endregion

    #region Properties
    public AchievementHandler AchievementHandler
    {
            get { return GetAchievementHandler(); }
      set { SetAchievementHandler(value); }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the sprite and local scale only when both the Image field and the sprite are present.
    /// Otherwise it logs an error and leaves the image as it was.
    /// </summary>
    public void AssignBadgeIcon(Sprite sprite, Vector3 scale)
    {
      if (spriteImage != null)
        {
            if (sprite != null)
            {
                spriteImage.sprite = sprite;
                spriteImage.transform.localScale = scale;
            }
            else
            {
                Log.Error($"AchievementBadge.AssignBadgeIcon() badgeIcon is null");
            }
        }
      else
      {
        Log.Error($"AchievementBadge.AssignBadgeIcon() spriteImage not assigned");
      }
    }
    #endregion

    #region Protected Methods
    #endregion

    #region Private Methods
        private AchievementHandler GetAchievementHandler()
            {
                return achievementHandler;
            }

        /// <summary>
        /// Storing null only clears the field and leaves every UI element unchanged.
        /// </summary>
        private void SetAchievementHandler(AchievementHandler value)
        {
            achievementHandler = value;

            if (achievementHandler != null)
            {
                string percentCompletedText = string.Empty;

                if (achievementHandler.description.incremental && !achievementHandler.Completed)
                {
                    // PercentCompleted is kept on a 0 to 100 scale, while the P0 format expects a
                    // fraction. So 45 becomes 0.45 and is shown as 45 percent in whole numbers.
                    percentCompletedText = string.Format("{0:P0}", achievementHandler.PercentCompleted / 100);

                }

                // Completed and non-incremental achievements get an empty string, and the text
                // object is hidden here in every case.
                percentCompleted.text = percentCompletedText;
                percentCompleted.gameObject.SetActive(false);

                title.text = achievementHandler.description.title;

            Sprite sprite = achievementHandler.description.badgeIconSprite;
                Vector3 scale = Vector3.one;

                // Hidden is checked first. The handler reports Hidden only while it is neither
                // completed nor started, so this branch never overlaps the completed one.
                if (achievementHandler.Hidden)
                {
                    sprite = spriteHidden;

                LocalizedText hiddenTitle = LocalizedTextIO.Text(LocalizationKey.AchievementHiddenTitle, "Hidden");
                    title.text = hiddenTitle.Text;

                LocalizedText desc = LocalizedTextIO.Text(LocalizationKey.AchievementHiddenDescription, "Keep playing to discover");
                    description.text = desc.Text;

                    scale = new Vector3(0.8f, 0.8f, 0.8f);
                }
                else if (achievementHandler.Completed)
                {
                    description.text = achievementHandler.description.achievedDesc;
                }
                else
                {
                    description.text = achievementHandler.description.unAchievedDesc;
                sprite = achievementHandler.description.badgeIconSpriteUnearned;
                }

                // A null sprite, coming from the handler's description or from an unassigned
                // spriteHidden, leaves whatever icon the prefab already shows.
                if (sprite != null)
                {
                    AssignBadgeIcon(sprite, scale);
                }

                if (achievementHandler.Completed)
                {
                StartCoroutine(title.FadeTo(1f, .0f));
                StartCoroutine(description.FadeTo(1f, .0f));

                    if (spriteImage != null)
                    {
                    StartCoroutine(spriteImage.FadeTo(1f, .0f));
                    }
                    else
                    {
                        Log.Error($"AchievementBadge.SetAchievementHandler() badgeIcon is null");
                    }
            }
            }
        }
    #endregion

    #region Common Overrides
    #endregion

    #region BehaviourBase Overrides
    #endregion
  }
        }
