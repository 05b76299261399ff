/*
 * Store item events keyed by a string ItemId: a balance report, a balance request, and give and
 * take requests that name a Quantity. Each is an Event subclass filled in through auto-properties
 * after the empty constructor, with a ToString for logging.
 */
namespace BRIREVAN.Events.Store
{
    /// <summary>
    /// Store item balance event.
    /// </summary>
    public class StoreItemBalanceEvent : Event
    {
        public StoreItemBalanceEvent()
        {

        }

        public string ItemId
        {
            get;
            set;
        }

        public int Balance
        {
            get;
            set;
        }

        /// <summary>
        /// AmountAdded travels beside Balance but is not printed by ToString, which shows only
        /// ItemId and Balance.
        /// </summary>
        public int AmountAdded
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, ItemId {1}, Balance {2}",
                          base.ToString(),
                          ItemId,
                          Balance);
        }
    }

    /// <summary>
    /// Store item balance request event.
    /// </summary>
    public class StoreItemBalanceRequestEvent : Event
    {
        public StoreItemBalanceRequestEvent()
        {

        }

        /// <summary>
        /// The request carries only the item id; StoreItemBalanceEvent is the type that carries a
        /// Balance.
        /// </summary>
        public string ItemId
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, ItemId {1}",
                          base.ToString(),
                          ItemId);
        }
    }

    /// <summary>
    /// Store item give request event.
    /// </summary>
    public class StoreItemGiveRequestEvent : Event
    {
        public StoreItemGiveRequestEvent()
        {

        }

        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Quantity is an int with no check here; zero or negative values are stored as given.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, ItemId {1}, Quantity {2}",
                          base.ToString(),
                          ItemId,
                          Quantity);
        }
    }

    /// <summary>
    /// Store item take request event.
    /// </summary>
    public class StoreItemTakeRequestEvent : Event
    {
        public StoreItemTakeRequestEvent()
        {

        }

        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// The take request mirrors the give request field for field, including its ToString text;
        /// only the type differs.
        /// </summary>
        public int Quantity
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, ItemId {1}, Quantity {2}",
                          base.ToString(),
                          ItemId,
                          Quantity);
        }
    }
}
