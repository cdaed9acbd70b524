/*
 * Pairs two byte rock IDs into a key that compares by value, and groups a sprite animation with
 * its button object and a flag.
 */
using UnityEngine;

namespace ly.ui
{
    public class RockCommandID
    {
        public byte firstRockID;

        public byte secondRockID;

        public static readonly RockCommandID Zero = new RockCommandID(0, 0);

        public RockCommandID()
        {
        }

        public RockCommandID(byte first, byte second)
        {
            this.firstRockID = first;
            this.secondRockID = second;
        }

        public override bool Equals(object obj)
        {
            RockCommandID rockCommandID = obj as RockCommandID;
            bool result;
            // A null argument or one that is not a RockCommandID is never equal; otherwise both
            // bytes must match.
            if (rockCommandID == null)
            {
                result = false;
            }
            else
            {
                result = (this.firstRockID == rockCommandID.firstRockID && this.secondRockID == rockCommandID.secondRockID);
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Packs first into the low byte and second into the next, e.g. first=3, second=1 gives
            // 3 | 256 = 259, so each pair hashes uniquely.
            return ((int)this.firstRockID | ((int)this.secondRockID << 8)) & 65535;
        }

        public override string ToString()
        {
            return string.Format("firstRockID={0} secondRockID={1}", this.firstRockID, this.secondRockID);
        }
    }

    public class RockCommandAni
    {
        public UISpriteAnimation btnani;

        public GameObject btnobj;

        public bool isadd;
    }
}
