using System.Collections; // enables the use of IEnumerators (for coroutines)
using UnityEngine;
using UnityEngine.UI; // Enables use of UI components such as Text, Image, etc
using BRIREVAN.Colors; // IColorable
using BRIREVAN.Events; // Simple Event Dispatcher 
using BRIREVAN.Extensions; // IColorableExtension
using BRIREVAN.Tokens; // TokenState

namespace BRIREVAN.Tiles
{
    /// <summary>
    /// ExecuteInEditMode makes Awake also run while editing a level, so the name, label, position
    /// and colour fix-ups below happen at design time too.
    /// </summary>
    [ExecuteInEditMode] // provides Awake() during level design time
    public class Tile : EventHandler
    {
        // ********************************************************************
        // static

        /// <summary>
        /// The type of tile
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// The subset of wall tiles on which the player can drag blocks.
            /// </summary>
            DeckOuter,

            /// <summary>
            /// The subset of wall tiles on which the player cannot freely drag blocks.
            /// </summary>
            DeckInner,

            /// <summary>
            /// The subset of deck tiles on which blocks can be matched.
            /// </summary>
            Match,

            /// <summary>
            /// The subset of non-deck tiles on which no drop zone is desired.
            /// </summary>
            Wall
        }

        // ********************************************************************
        // Color palette

        /// <summary>
        /// The semi-tranparent color palette for contrasting the tile Kinds
        /// </summary>
        [System.Serializable]
        public class TileColors
        {
            /// <summary>
            /// Wall and disabled deck share the faintest alpha, 5/255 ≈ 0.0196, so the two are not
            /// told apart by colour.
            /// </summary>
            public Color wallColor = new Color(1.0f, 1.0f, 1.0f, 5.0f / 255.0f); // 0.019607844f
            public Color deckDisabledColor = new Color(1.0f, 1.0f, 1.0f, 5.0f / 255.0f); // 0.019607844f
            public Color deckEnabledColor = new Color(1.0f, 1.0f, 1.0f, 40.0f / 255.0f); // 0.15686275f
            public Color matchColor = new Color(1.0f, 1.0f, 1.0f, 98.0f / 255.0f); // 0.38431373f
            /// <summary>
            /// Highlight and void share alpha 202/255 ≈ 0.79, the strongest of the white tints.
            /// </summary>
            public Color highlightColor = new Color(1.0f, 1.0f, 1.0f, 202.0f / 255.0f); // 0.7921569f
            public Color voidColor = new Color(1.0f, 1.0f, 1.0f, 202.0f / 255.0f); // 0.7921569f
            /// <summary>
            /// The only tint that is not white; its alpha 147/255 ≈ 0.58 sits between match and
            /// highlight.
            /// </summary>
            public Color selectedColor = new Color(251.0f / 255.0f, 216.0f / 255.0f, 109.0f / 255.0f, 147.0f / 255.0f); // 0.9843137f, 0.84705883f, 0.42745098f, 0.5764706f
        }

        public TileColors colors;

        public Kind kind;

        // ********************************************************************
        // parameters

        /// <summary>
        /// Animation parameters for highlighting a tile when a selected Token passes over it
        /// </summary>
        public class Animations
        {
            /// <summary>
            /// Split in half by AnimateHighlight: 0.25 s to grow to the scale factor and 0.25 s to
            /// shrink back.
            /// </summary>
            public float highlightDuration = 0.5f;
            /// <summary>
            /// Used as an absolute local scale, not multiplied by the design scale, so a tile
            /// designed at scale 2 would shrink to 1.1 on the pulse.
            /// </summary>
            public float highlightScaleFactor = 1.1f;
            public AutoMotion.EaseType highlightEaseType;
        }

        public Animations animations;

        // ********************************************************************
        // properties 

        private bool highlight;
        public bool Highlight
        {
            get
            {
                return GetHighlight();
            }
            set
            {
                SetHighlight(value);
            }
        }

        private bool selected;
        public bool Selected
        {
            get
            {
                return GetSelected();
            }
            set
            {
                SetSelected(value);
            }
        }

        /// <summary>
        /// The bit of text displayed on the tile when the level design is shown (LDT)
        /// </summary>
        public Text Label { get; set; }

        /// <summary>
        /// This tile's <see cref="Coordinate" />.
        /// </summary>
        private Coordinate coordinate;
        public Coordinate Coordinate
        {
            get
            {
                return GetCoordinate();
            }
        }

        // ********************************************************************
        // components

        /// <summary>
        /// The tile widget's rendering component.
        /// </summary>
        public SpriteRenderer Sprite { get; set; }

        /// <summary>
        /// The optional <see cref="Block" /> starting on this tile during level design time.
        /// </summary>
        /// <value>Optional (may be null)</value>
        public Block Block { get; set; }

        // *********************************************************************
        // member variables

        /// <summary>
        /// Id: note that this formatting ({x}:{y}) is a pseudo marker based on 
        /// serialization requirements. 
        /// See <see cref="Boardzilla.DataSchema.Coordinate.ToString">
        /// Coordinate.ToString</see>
        /// </summary>
        public string id = "0:0";

        // Value used to restore tile (& token) scale to designed default
        private Vector3 designScale = Vector3.one;

        // ********************************************************************
        // MonoBehaviour engine methods

        /// Unity's initialization for MonoBehaviours.
        private void Awake()
        {
            Sprite = GetComponentInChildren<SpriteRenderer>();
            Label = GetComponentInChildren<Text>();
            Block = GetComponentInChildren<Block>();

            // Captured before any animation runs, so later pulses return to the scale set in the
            // editor.
            designScale = transform.localScale;
            if (Block != null)
            {
                // Blocks later take their resting z from this value, except on void tokens.
                BlockDesignPosition = Block.transform.localPosition;
            }

            // Rebuilt on every Awake, so highlight timing always uses the defaults declared in
            // Animations.
            animations = new Animations();
            if (Application.isEditor)
            {
                // The name follows the id string, for example id "3:4" gives "Tile (3:4)".
                string name = string.Format("Tile ({0})", id);
                if(name != gameObject.name)
                {
                    // The message labels the name as the id, because both use placeholder {0}.
                    Log.Debug(string.Format("Tile.Awake() id={0} setting name from={0} to={1}", gameObject.name, name));
                    gameObject.name = name;
                }
                if (Label != null)
                {
                    if (Label.text != id.ToString())
                    {
                        Label.text = id.ToString();
                    }
                }
                // Only x and y are compared; Move then also sets z to 0.
                if (Coordinate.Position.x != transform.localPosition.x
                    || Coordinate.Position.y != transform.localPosition.y)
                {
                    // The placeholders print the coordinate as both id and target, and the old
                    // position as "from".
                    Log.Debug(string.Format("Tile.Awake() id={0} moving from={1} to={0}", Coordinate, transform.localPosition));
                    Move(Coordinate);
                }
                if (Sprite != null)
                {
                    // color the soft tile image according to this tile's kind
                    switch (kind)
                    {
                        case Kind.Wall:
                            Sprite.color = colors.wallColor;
                            break;
                        case Kind.DeckOuter:
                            Sprite.color = colors.deckDisabledColor;
                            break;
                        case Kind.DeckInner:
                            Sprite.color = colors.deckEnabledColor;
                            break;
                        case Kind.Match:
                            Sprite.color = colors.matchColor;
                            break;
                    }
                }
            }
        }

        /// Enable EventHandler
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// Disable EventHandler
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// Starts positioning the block on DeckInner and Match tiles.
        /// </summary>
        public void Start()
        {
            // Block positioning runs only on DeckInner and Match tiles; blocks on DeckOuter and
            // Wall tiles keep their design position.
            switch (kind)
            {
                case Kind.DeckOuter:
                case Kind.Wall:
                    break;
                case Kind.DeckInner:
                case Kind.Match:
                    if (Block != null)
                    {
                        StartCoroutine(PositionBlock());
                    }
                    break;
            }
        }

        // ********************************************************************

        /// <summary>
        /// Subscribe to events dispatched by the event manager
        /// </summary>
        public override void SubscribeEvents()
        {
            Events.AddListener<GameControllerInitializeEvent>(OnGameControllerInitialize);
        }

        /// <summary>
        /// Unsubscribe to events dispatched by the event manager
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<GameControllerInitializeEvent>(OnGameControllerInitialize);
        }

        private void OnGameControllerInitialize(GameControllerInitializeEvent e)
        {
            // Re-applying the current value refreshes the colour once game rules and product are
            // known, since the unhighlighted colour depends on them.
            Highlight = highlight;
        }

        // ********************************************************************
        // methods

        /// <summary>
        /// Re-positions this tile to the provided coordinate.
        /// </summary>
        /// <param name="to">The new <see cref="Coordinate"/></param>
        public void Move(Coordinate to)
        {
            transform.localPosition = new Vector3(to.Position.x, to.Position.y, 0.0f);
        }

        // ********************************************************************
        // properties

        private bool GetSelected()
        {
            return selected;
        }

        /// <summary>
        /// Selecting animates to the selected colour. Deselecting falls back to the highlight
        /// state, which picks the colour for the kind.
        /// </summary>
        private void SetSelected(bool value)
        {
            Log.Debug(string.Format("Tile.SetSelected({0})", value));
            selected = value;
            Color color = colors.selectedColor;
            if (selected == false)
            {
                Highlight = highlight;
            }
            else if (Sprite != null && color != Sprite.color)
            {
                // Only one highlight pulse runs at a time, so an earlier colour cannot overwrite a
                // later one.
                if (animateHighlight != null)
                {
                    StopCoroutine(animateHighlight);
                }
                animateHighlight = AnimateHighlight(color);
                StartCoroutine(animateHighlight);
            }
        }

        private bool GetHighlight()
        {
            return highlight;
        }

        private void SetHighlight(bool value)
        {
            highlight = value;
            // Stays the highlight colour if no case below applies, for example a Braletix Match tile.
            var color = colors.highlightColor;
            if (highlight == false)
            {
                switch (kind)
                {
                    case Kind.DeckOuter:
                        color = colors.deckDisabledColor;
                        break;
                    case Kind.DeckInner:
                        // When swaps are limited to the match area, inner deck tiles look the same
                        // as disabled outer ones.
                        if (Game.Campaign.Rules.HasFlag(GameRules.SwapInMatchAreaOnly))
                        {
                            color = colors.deckDisabledColor;
                        }
                        else
                        {
                            color = colors.deckEnabledColor;
                        }
                        break;
                    case Kind.Match:
                        // Braletix's TokenMatchDropZones look better without color
                        if (Products.Product.ProductCode != ProductCode.Braletix)
                        {
                            color = colors.matchColor;
                        }
                        break;
                    case Kind.Wall:
                        color = colors.wallColor;
                        break;
                }
            }
            // Unlike SetSelected, this does not check Selected first, so changing the highlight on
            // a selected tile replaces the selected colour.
            if (Sprite != null && color != Sprite.color)
            {
                if (animateHighlight != null)
                {
                    StopCoroutine(animateHighlight);
                }
                animateHighlight = AnimateHighlight(color);
                StartCoroutine(animateHighlight);
            }
        }

        // private method members

        /// <summary>
        /// Coroutine to periodically collision check against tokens to properly position blocks
        /// </summary>
        protected IEnumerator PositionBlock()
        {
            // token collision check layer
            int layerMask = 0;  // Define a 32-bit layerMask as all zeros
            // Restricts the raycast to colliders on the "Tokens" layer.
            layerMask |= 1 << LayerMask.NameToLayer("Tokens");  // Set tokens bit 

            bool isVoid = false;

            // These start with different values, so the first pass always starts a colour tween.
            Color blockGlow = Color.black;
            Color oldBlockGlow = Color.white;

            // unity2d fudging seems a bit too fine a resolution, causing seemingly excess bouncy transitions
            // even for small differences ... rounding to .01 works well
            float needsMovingMinDistance = 0.01f;    //  hundredth of a unit is barely distinguishable
            float duration = 0.5f;

            Vector3 to = new Vector3(Block.transform.localPosition.x, 
                                       Block.transform.localPosition.y, 
                                       Block.transform.localPosition.z);
            // Wall tiles set no block colour here, but Start never runs this coroutine for them.
            switch (kind)
            {
                case Kind.DeckOuter:
                    Block.Color = colors.deckDisabledColor;
                    break;
                case Kind.DeckInner:
                    Block.Color = colors.deckEnabledColor;
                    break;
                case Kind.Match:
                    Block.Color = colors.matchColor;
                    break;
            }
            // Polls every 0.1 s for as long as the tile lives; it has no exit condition.
            while (true)
            { 
                yield return WaitFor.Seconds(0.1f);

                Token token = null;
                RaycastHit hit;

                // moving & newly frozen blocks will land & are always on a different x,y than when last polled
                //   every new x,y requires a collision check at this point
                if (Block.State != BlockState.Moving && Block.State != BlockState.Frozen)
                {
                    // Cleared each poll, so a block leaves the void look once the void token is
                    // gone.
                    isVoid = false;

                    // check for collision analyzing its ray to find nearest child
                    if (Physics.Raycast(Block.transform.position, -Block.transform.forward, out hit, Mathf.Infinity, layerMask)) {
                        token = hit.collider.GetComponent<Token>();
                        if(token != null)
                        {
                            // only occurs on remove narrowPath/resize
                            //   once token's finished dropping blocks will re-position
                            if(token.State == TokenState.Dragging)
                            {
                                // Skips the rest of this poll; the block keeps its glow and
                                // position until the dragged token settles.
                                continue;
                            }

                            if(token.Kind == TokenKind.Void)
                            {
                                isVoid = true;
                            }
                        }
                    }

                    if(isVoid)
                    {
                        // this draws a block on top of a void token
                        to.z = 2;
                        blockGlow = colors.voidColor;
                    } else if(Highlight)
                    {
                        to.z = BlockDesignPosition.z;
                        blockGlow = colors.highlightColor;
                    } else
                    {
                        to.z = BlockDesignPosition.z;
                        // restore each site's block color e.g. after dragging 
                        // through another tile
                        switch (kind)
                        {
                            case Kind.DeckOuter:
                                blockGlow = colors.deckDisabledColor;
                                break;
                            case Kind.DeckInner:
                                blockGlow = colors.deckEnabledColor;
                                break;
                            case Kind.Match:
                                blockGlow = colors.matchColor;
                                break;
                        }
                    }

                    // A tween starts only when the glow changes, so a steady state does not
                    // restart it every 0.1 s.
                    if(oldBlockGlow != blockGlow)
                    {
                        StartCoroutine(Block.ColorTo(blockGlow, duration));
                    }

                    oldBlockGlow = blockGlow;

                    // We're not using the AutoMotion soft shadow animations, because those
                    // 3d blender models need crispy edges.
                    // Soft shadows is a an aesthetic goal for the 2d android app ... that can be 
                    // accomplished by using this collision check to "operate" transforms 
                    // containing the soft 2d sprite representations of the discrete 3d models.  
                    if ((to - Block.transform.localPosition).sqrMagnitude >= needsMovingMinDistance * needsMovingMinDistance)
                    {
                        Block.Move(to, duration);
                    }
                }
            }
        }

        private Coordinate GetCoordinate()
        {
            // The cache is used only while its key still matches id; otherwise a new Coordinate is
            // built on each call. The field is never assigned here, so every call builds one.
            if (coordinate != null && coordinate.Key == id)
            {
                return coordinate;
            }
            return new Coordinate(id);
        }

        private IEnumerator animateHighlight;

        /// <summary>
        /// Sets the colour at once, snaps to the design scale, then scales up and back down in two
        /// equal halves.
        /// </summary>
        private IEnumerator AnimateHighlight(Color color)
        {
            if (Sprite == null)
            {
                yield break;
            }
            Sprite.color = color;
            // A duration of 0 resets any scale left partway by a pulse that was stopped.
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, designScale, 0.0f));
            var duration = animations.highlightDuration / 2.0f;
            var scaleFactor = animations.highlightScaleFactor;
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, new Vector3(scaleFactor, scaleFactor, scaleFactor), duration));
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, designScale, duration));
        }

        // ********************************************************************
        // Unity3d editor properties

        /// <summary>
        /// The <see cref="Block"/>'s design-time position.  Used by token-collision lightups,
        /// hence, occurs only on Awake().
        /// </summary>
        /// <value>Block.transform.localPosition</value>
        public Vector3 BlockDesignPosition { get; set; }
    }
}
