using System.Text;

namespace ly.ui
{
    /// <summary>
    /// Splits chat text into the units that must not be cut: whole characters, and the smiley
    /// codes "/brNN" that the chat window inserts.
    /// </summary>
    public class Utf8Parse
    {
        private const string SSpriteTag = "/br";
        private const int SSpriteTagLen = 5;
        private string mText;

        public Utf8Parse(string text)
        {
            mText = text;
        }

        /// <summary>
        /// The UTF-8 length of the longest front part of the text, made of whole units, that fits
        /// in maxBytes. For example "ab/br01c" with 4 bytes gives 2.
        /// </summary>
        public int GetSubWordsLen(int maxBytes)
        {
            int bytes = 0;
            int i = 0;
            while (i < mText.Length)
            {
                int unitLen = IsSpriteTag(i) ? SSpriteTagLen : (char.IsSurrogatePair(mText, i) ? 2 : 1);
                int unitBytes = Encoding.UTF8.GetByteCount(mText.Substring(i, unitLen));
                if (bytes + unitBytes > maxBytes)
                {
                    break;
                }
                bytes += unitBytes;
                i += unitLen;
            }
            return bytes;
        }

        private bool IsSpriteTag(int index)
        {
            return index + SSpriteTagLen <= mText.Length
                && string.CompareOrdinal(mText, index, SSpriteTag, 0, SSpriteTag.Length) == 0
                && char.IsDigit(mText[index + 3]) && char.IsDigit(mText[index + 4]);
        }
    }
}
