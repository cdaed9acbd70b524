/*
 * Holds two unsigned 32-bit identifiers, fepsrv_uid and fepsession_uid.
 */
namespace zenvodor.app
{
    public class ClientUID
    {
        public uint fepsrv_uid;
        public uint fepsession_uid;
    }
}
