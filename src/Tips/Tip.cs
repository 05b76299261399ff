namespace BRIREVAN.Tips
{
    /// <summary>
    /// A <see cref="Tip"/> model.
    /// </summary>
    public class Tip
    {
        // ********************************************************************
        // public properties

        /// <summary>
        /// The localized text
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Used as the lookup key and the localisation key "tip.{Id}". When missing, TipIO fills it
        /// with the tip's list index.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// TipIO.Load keeps only tips whose GroupId equals a non-empty groupId filter.
        /// </summary>
        public string GroupId { get; set; }

        public TipKind Kind { get; set; }
        /// <summary>
        /// These location fields are strings, read as they come from the JSON.
        /// </summary>
        public string Turn { get; set; }

        public string MoveFrom { get; set; }
        public string MoveTo { get; set; }

        public string CheckFrom { get; set; }
        public string CheckTo { get; set; }

        public string Particle { get; set; }

        public BRIREVAN.Actions.Ping Ping { get; set; }
        public BRIREVAN.Actions.ShakePosition Shake { get; set; }
        public BRIREVAN.Actions.Hide Hide { get; set; }
        public BRIREVAN.Actions.Show Show { get; set; }

        /// Returns a <see cref="string" /> that represents the current <see cref="Tip" />.
        public override string ToString()
        {
            return string.Format("{0}, Id {1}, GroupId {2}, Kind {3}, Text {4}", base.ToString(), Id, GroupId, Kind, Text);
        }
    }
}
