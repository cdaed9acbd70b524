/*
 * Holds a byte sentence and a parse position that starts at zero; ClearResult drops the bytes and
 * resets the position.
 */
namespace ly
{
    // 上下文
    class Context
    {
        public byte[] mSentence;
        public int mParseIndex;

        public Context(byte[] sentence)
        {
            mSentence = sentence;
            mParseIndex = 0;
        }

        // 清空处理后结果数据
        public void ClearResult()
        {
            mSentence = null;
            mParseIndex = 0;
        }
    }
}
