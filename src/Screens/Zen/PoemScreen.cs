/*
 * Shows one poem at a time and lets the player step through the poems that are enabled. Each time
 * the screen is enabled it hides its five text fields, reads a poem number from the menu's open
 * parameters (using 1 if none is given), looks that number up in the campaign's poem list and
 * displays the poem. Display fills the text fields and then raises a breadcrumb event giving the
 * poem's position among the enabled poems. East and West input actions call OnNext and OnPrevious,
 * which walk the whole poem list in a circle to find the next enabled poem. The private poem field
 * is the state that navigation and breadcrumbs read.
 */
using System;
using System.Linq;
using BRIREVAN.Campaigns.Zen;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using BRIREVAN.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens.Zen
{
    public class PoemScreen : BRIREVAN.UI.Screen
    {
        public UnityEngine.UI.Button buttonNext;
        public UnityEngine.UI.Button buttonPrevious;
        public DynamicText dynamicText;
        /// <summary>
        /// The poem currently shown. OnNext, OnPrevious and ConfigureUIWidgets all start from its
        /// number, so it must be non-null before any of them runs.
        /// </summary>
        private Poem poem;

        protected override void OnEnable()
        {
            Log.Debug($"PoemScreen.OnEnable() this={this}");
            base.OnEnable();
            // The fields are hidden again on every enable, before the requested poem is looked up.
            dynamicText.english.Hide();
            dynamicText.original.Hide();
            dynamicText.number.Hide();
            dynamicText.commentary.Hide();
            dynamicText.title.Hide();

            var parameters = MenuManager.Instance.MenuOpenParameters;
            // Poem 1 is used when the menu passed no number, for example when the screen is
            // already active at startup.
            var poemNumber = 1;

            if (parameters != null && parameters.ContainsKey("poemNumber"))
            {
                // Int32.Parse throws on a value that is not an integer string, which ends OnEnable
                // before any poem is shown.
                poemNumber = Int32.Parse(parameters["poemNumber"]);
                Log.Debug($"PoemScreen.OnEnable() poemNumber={poemNumber}");
            }
            else if (UnityEngine.Application.isEditor)
            {
                Log.Warning($"PoemScreen.OnEnable() in IDE manually setting poem poemNumber={poemNumber}");
            }
            else
            {
                Log.Error($"PoemScreen.OnEnable() manually setting poem poemNumber={poemNumber}. This is normal if the poem screen is active on awake.");
            }

            // The lookup matches the poem's number field, not its position in the list. With no
            // match, poem becomes null and Display is skipped.
            poem = CampaignPoetry.Instance.Poems.FirstOrDefault(p => p.number == poemNumber);
            if (poem != null)
            {
                Display(poem);
            }
        }


        public override void SubscribeEvents()
        {
            Log.Debug($"PoemScreen.SubscribeEvents()");
            base.SubscribeEvents();
            Events.AddListener<InputActionEvent>(OnInputAction);
        }


        public override void UnsubscribeEvents()
        {
            Log.Debug($"PoemScreen.UnsubscribeEvents()");
            base.UnsubscribeEvents();
            Events.RemoveListener<InputActionEvent>(OnInputAction);
        }


        /// <summary>
        /// Only East (next) and West (previous) are handled; every other action is ignored.
        /// </summary>
        private void OnInputAction(InputActionEvent e)
        {
            Log.Verbose($"PoemScreen.OnInputAction({e})");

            switch (e.InputAction)
            {
                case InputAction.East:
                    OnNext();
                    break;
                case InputAction.West:
                    OnPrevious();
                    break;
            }
        }

        /// <summary>
        /// Unity runs Start after the first OnEnable, so the poem chosen there is already set when
        /// the breadcrumbs are configured.
        /// </summary>
        protected virtual void Start()
        {
            Log.Debug($"PoemScreen.Start()");
            ConfigureUIWidgets();
        }


        public virtual void ConfigureUIWidgets()
        {
            Log.Debug($"PoemScreen.ConfigureUIWidgets()");
            // The position is counted among enabled poems only, so disabled poems get no
            // breadcrumb. For example, enabled numbers 1, 3 and 4 with poem 3 shown give Index 1
            // and CrumbCount 3. A disabled current poem yields -1 from FindIndex.
            var index = CampaignPoetry.Instance.EnabledPoems.FindIndex(p => p.number == poem.number);
            var count = CampaignPoetry.Instance.EnabledPoems.Count;
            Events.Raise(new BRIREVAN.Events.UI.BreadcrumbHighlightEvent() {Sender = this, Index = index, CrumbCount = count});
        }


        /// <summary>
        /// Renders the poem passed in without storing it in the poem field, which the navigation
        /// methods and ConfigureUIWidgets read. The parameter hides that field inside this method.
        /// </summary>
        public void Display(Poem poem)
        {
            Log.Debug($"PoemScreen.Display(poem: {poem})");
            if (poem != null)
            {
                Log.Debug($"PoemScreen.Display() setting text for poem number {poem.number}, enabled={poem.enabled}");
                string text = null;
                string title = null;
                string author = null;
                string english = null;
                string original = null;
                string originalAuthor = null;

                // A disabled poem shows only the localized not-discovered message in the
                // commentary field. Its other texts are emptied, but its number is still shown.
                if (poem.enabled)
                {
                    text = poem.commentary;
                    title = poem.title;
                    author = poem.author;
                    english = poem.FormatPoemText(poem.text, poem.number);
                    original = poem.FormatPoemText(poem.originalText, poem.number);
                    originalAuthor = poem.originalAuthor;
                }
                else
                {
                    text = LocalizedTextIO.Text(LocalizationKey.PoemNotDiscoveredYet, "This poem has yet to be discovered").Text;
                    author = string.Empty;
                    title = string.Empty;
                    english = string.Empty;
                    original = string.Empty;
                    originalAuthor = string.Empty;
                }

                // The author goes two line breaks below the poem text. For a disabled poem both
                // are empty, which leaves just the two line breaks.
                dynamicText.english.OnUpdate($"{english}\n\n{author}");
                dynamicText.original.OnUpdate($"{original}\n\n{originalAuthor}");
                dynamicText.number.OnUpdate($"#{poem.number.ToString()}");
                dynamicText.commentary.OnUpdate(text);
                dynamicText.title.OnUpdate(title);
            }
            else
            {
                Log.Error($"PoemScreen.Awake() poem not assigned");
            }
            // Runs even when the poem passed in is null, and it uses the poem field rather than
            // the parameter.
            ConfigureUIWidgets();
        }


        public void OnNext()
        {
            Log.Debug($"PoemScreen.OnNext()");
            // The search runs over the full poem list, not just the enabled poems. With five
            // poems, current index 3 and only index 1 enabled: i=4 is skipped, i wraps from 5 to
            // 0, index 0 is skipped and the search stops at 1.
            var index = CampaignPoetry.Instance.Poems.FindIndex(p => p.number == poem.number);
            Log.Debug($"PoemScreen.OnNext poem index= {index}");

            // The loop condition i != index ends the search after one full lap; after a wrap to
            // index 0 the same check is made inside the body.
            for (var i = index + 1; i != index; i++)
            {
                if (i >= CampaignPoetry.Instance.Poems.Count)
                    i = 0;
                if (i == index)
                    break;

                // If no other poem is enabled, the loop ends back at the starting index and the
                // same poem is displayed again.
                if (CampaignPoetry.Instance.Poems[i].enabled)
                {
                    poem = CampaignPoetry.Instance.Poems[i];
                    break;
                }
            }

            Display(poem);
        }


        public void OnPrevious()
        {
            Log.Debug($"PoemScreen.OnPrevious()");
            var index = CampaignPoetry.Instance.Poems.FindIndex(p => p.number == poem.number);
            Log.Debug($"PoemScreen.OnPrevious poem index= {index}");

            // Works like OnNext but moves backwards. From index 0 in a five-poem list the search
            // wraps to 4, then tries 3, 2 and 1.
            for (var i = index - 1; i != index; i--)
            {
                if (i < 0)
                    i = CampaignPoetry.Instance.Poems.Count - 1;
                if (i == index)
                    break;

                if (CampaignPoetry.Instance.Poems[i].enabled)
                {
                    poem = CampaignPoetry.Instance.Poems[i];
                    break;
                }
            }

            Display(poem);
        }


        /// <summary>
        /// Marked Serializable so the five text references can be assigned together in the Unity
        /// Inspector.
        /// </summary>
        [Serializable]
        public class DynamicText
        {
            public MessageText english;
            public MessageText original;
            public MessageText number;
            public MessageText commentary;
            public MessageText title;
        }
    }
}
