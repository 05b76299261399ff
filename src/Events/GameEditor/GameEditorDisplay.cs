/*
 * Events for a board editor: a display signal with no data, and two change events that name a
 * board Coordinate and token attributes for it. Values are set through auto-properties and printed
 * by ToString for logging.
 */
namespace BRIREVAN.Events.GameEditor
{
    /// <summary>
    /// Game editor display event.
    /// </summary>
	public class GameEditorDisplayEvent : Event
	{
        public GameEditorDisplayEvent()
		{

		}
	}

    /// <summary>
    /// Game editor token flavor change event.
    /// </summary>
	public class GameEditorTokenFlavorChangeEvent : Event
	{
        public GameEditorTokenFlavorChangeEvent()
		{

		}

		public TokenFlavor Flavor
		{
			get;
			set;
		}

		public Coordinate Coordinate
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("{0}, Flavor {1}, Coordinate {2}",
				base.ToString(),
				Flavor,
				Coordinate);
		}
	}

    /// <summary>
    /// Game editor token kind change event.
    /// </summary>
    public class GameEditorTokenKindChangeEvent : Event
    {
        public GameEditorTokenKindChangeEvent()
        {

        }

        /// <summary>
        /// The kind change carries a full token description (Kind, Flavor, Number and Power)
        /// whereas the flavor change carries Flavor only; both print every field they hold.
        /// </summary>
        public TokenKind Kind
        {
            get;
            set;
        }

        public TokenFlavor Flavor
        {
            get;
            set;
        }

        public int Number
        {
            get;
            set;
        }

        public int Power
        {
            get;
            set;
        }

        public Coordinate Coordinate
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Kind {1}, Flavor {2}, Number {3}, Power {4}, Coordinate {5}",
                base.ToString(),
                Kind,
                Flavor,
                Number,
                Power,
                Coordinate);
        }
    }
}
