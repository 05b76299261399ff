/*
 * Describes one connected peer: a connection-based Id plus player id, name, address and state.
 * Equality and hashing use only Id. Serialization is opt-in, so FullSerializer writes only Id.
 */
using FullSerializer;

namespace BRIREVAN.Network
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class NetworkParticipant
    {
        string name;
        [fsProperty]
        public string Id { get; set; }
        public NetworkParticipantState State { get; set; }
        public string PlayerId { get; set; }
        public string Name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        public string IPAddress { get; set; }
        public int CRC { get; set; }

        public NetworkParticipant()
        { }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // This is an exact type check, so a subclass instance never equals a plain
            // NetworkParticipant, even with the same Id.
            if (obj.GetType() != typeof(NetworkParticipant))
            {
                return false;
            }
            NetworkParticipant networkParticipant = (NetworkParticipant)obj;
            return Id == networkParticipant.Id;
        }

        public override int GetHashCode()
        {
            // Null and empty Ids both hash to 0, so objects that compare equal still share a hash.
            return string.IsNullOrEmpty(Id) ? 0 : Id.GetHashCode();
        }

        /// <summary>
        /// Name is read and written through these virtual methods so a subclass can supply its own
        /// storage.
        /// </summary>
        protected virtual string GetName()
        {
            return name;
        }

        protected virtual void SetName(string value)
        {
            name = value;
        }

        public override string ToString()
        {
            return string.Format("{0}, Id {1}, Name {2}, PlayerId {3}, IPAddress {4}", base.ToString(), Id, Name, PlayerId, IPAddress);
        }
    }
}
