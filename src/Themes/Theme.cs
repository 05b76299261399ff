/*
 * Holds the theme's template objects and settings: template Text and Image references, badge image
 * sets for each kind of input device, a color palette, prefabs and sound clips, each grouped in a
 * serializable nested class so it shows as a foldout in the Inspector. Other components reach it
 * through Product.Instance.Theme. TextTheme and TMProTheme copy font, size and color from one of
 * the Texts entries, chosen by the prefix of their GameObject name. UIBadgeTheme copies a sprite
 * from one UIBadges set, chosen by input mode and controller kind. TMProTheme also reads
 * colors.colorDisabled for non-interactable selectables.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using BRIREVAN.Products;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// Theme configures the appearance of your game. Contains Image, Text, Prefabs etc. Preconfigured to support GUI and input mode switching.
    /// </summary>
    public class Theme : BehaviourBase
    {
        [System.Serializable]
        public class Texts
        {
            /// <summary>
            /// Fallback for TextTheme: any GameObject name that starts with "Text" but matches none
            /// of the longer prefixes tested before it gets this template, e.g. "TextFooter".
            /// </summary>
            public Text textDefault;

            public Text textTitle;
            public Text textBrand;
            public Text textProduct;
            public Text textHint;
            public Text textHeading;

            public Text textScore;
            public Text textBark;
            public Text textPrompt;
            public Text textStats;

            public Text textButton;
            public Text textSlider;
            public Text textSelect;
            public Text textCheckbox;
            public Text textDropdown;

            public Text textGlyph;
        }

        [System.Serializable]
        public class Images
        {
            public Image imageDefault;
            public Image imageMenu;
            public Image imageBackground;
            public Image imagePanel;
            public Image imageCell;
            public Image imagePanelDark;
            public Image imageButton;
            public Image imageButtonIcon;
            public Image imageButtonIconHighlight;
            public Image imageKnob;

            public Image imageUIBadge;
        }

        /// <summary>
        /// One sprite template per UIBadgeKind value except None; UIBadgeTheme copies only the
        /// sprite of the chosen Image, and a null entry hides the badge.
        /// </summary>
        [System.Serializable]
        public class UIBadges
        {
            public Image badgeMenu;
            public Image badgeAction1;
            public Image badgeAction2;
            public Image badgeAction3;
            public Image badgeAction4;
            public Image badgeAction5;
            public Image badgeAction6;
            public Image badgeHorizontal;
            public Image badgeVertical;
            public Image badgeHorizontal2;
            public Image badgeHorizontal2Negative;
        }

        /// <summary>
        /// Define the color palette for the theme. Accessed using Product.Instance.Theme.colors.colorDisabled.
        /// </summary>
        [System.Serializable]
        public class Colors
        {
            /// <summary>
            /// Field initializers only supply the values for a newly added component; values saved
            /// in the Inspector replace them.
            /// </summary>
            public Color colorMainCamera = new Color(0f, 0f, 0f, 1.00f);
            public Color colorPlay = new Color(0.38431373f, 0.7137255f, 0.03137255f, 1f);
            public Color colorOptions = new Color(0.28235295f, 0.6f, 0.9607843f, 1f);
            public Color colorAchievements = new Color(0.92941177f, 0.6156863f, 0.13333334f, 1f);
            public Color colorLeaderboards = new Color(0.32941177f, 0.69803923f, 0.5921569f, 1f);
            public Color colorExit = new Color(0.7529412f, 0.27450982f, 0.3254902f, 1f);
            public Color colorGold = new Color(1.00f, 0.8f, 0f, 1.00f);
            public Color colorCursor = new Color(0.28235295f, 0.6f, 0.9607843f, 1f);
            public Color colorMarker = new Color(0.2627451f, 0.3019608f, 0.34117648f, 1f);
            /// <summary>
            /// TextTheme-derived TMProTheme uses this whole color for text of a non-interactable
            /// selectable when no attribute is excluded, or only its alpha when just Color is
            /// excluded.
            /// </summary>
            public Color colorDisabled = new Color(0.3137255f, 0.3137255f, 0.3137255f, 0.15686275f);
            public Color colorBRIREVANLogoBG = new Color(0.4f, 0.4f, 0.4f, 0.4f);
            public Color colorBRIREVANLogoFG = new Color(0.4f, 0.4f, 0.4f, 1f);
        }

        /// <summary>
        /// Define your theme prefabs here so they can use the theme colors
        /// </summary>
        [System.Serializable]
        public class Prefabs
        {
            public GameObject productBackgroundAnimation;
        }

        [System.Serializable]
        public class Sounds
        {
            public AudioClip tokenPickup;
            public AudioClip match;
            public AudioClip invalidSwap;
            public AudioClip matchRegionHighlighted;
            public AudioClip noMoves;
            public AudioClip levelUp;
            public AudioClip gameOver;
            public AudioClip achievement;
        }


        public Texts texts;
        public Images images;

        /// <summary>
        /// UIBadgeTheme falls back to this set for any ControllerKind it does not list by name.
        /// </summary>
        public UIBadges badgesXboxOneController;
        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the field name badgesController
        /// into this field, so renaming does not lose the assigned sprites.
        /// </summary>
        [FormerlySerializedAs("badgesController")]
        public UIBadges badges360Controller;
        /// <summary>
        /// Used for both ControllerKind.PS3 and ControllerKind.PS4.
        /// </summary>
        public UIBadges badgesPS4Controller;
        /// <summary>
        /// Loads values saved under the field name badgesMfiController, which differs only in
        /// letter case.
        /// </summary>
        [FormerlySerializedAs("badgesMfiController")]
        public UIBadges badgesMFiController;
        public UIBadges badgesAppleTVController;
        /// <summary>
        /// Used when the input mode is Keyboard, whatever the controller kind.
        /// </summary>
        public UIBadges badgesKeyboard;

        public Colors colors;
        public Prefabs prefabs;
        public Sounds sounds;
    }
}
