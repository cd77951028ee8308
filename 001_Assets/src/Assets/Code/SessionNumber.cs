/*
 * Wraps a session counter as a value type, where sessions compare equal when their numbers match.
 * Session 1 counts as the first.
 */
using System;

namespace Assets.Code.Init
{
    public struct SessionNumber : IEquatable<SessionNumber>
    {
        public readonly uint no;

        public bool isFirst => no == 1;

        public SessionNumber(uint no)
        {
            this.no = no;
        }

        public override string ToString() => $"SessionNumber(no: {no})";

        public override int GetHashCode()
        {
            unchecked
            {
                // Starting from 0, the hash reduces to (int)no. Values above int.MaxValue wrap
                // negative, e.g. 4294967295 gives -1.
                int hashCode = 0;
                hashCode = (hashCode*397) ^ (int) no;
                return hashCode;
            }
        }

        public bool Equals(SessionNumber other) => no == other.no;

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(null, obj)) return false;
            // Any other type, or a null, compares unequal.
            return obj is SessionNumber && Equals((SessionNumber) obj);
        }

        public static bool operator ==(SessionNumber left, SessionNumber right) => left.Equals(right);

        public static bool operator !=(SessionNumber left, SessionNumber right) => !left.Equals(right);
    }
}
