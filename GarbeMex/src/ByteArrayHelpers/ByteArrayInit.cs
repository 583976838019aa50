/*
 * GetByteArray returns a newly allocated, zero-length byte array on each call.
 */
namespace ByteArrayHelpers
{
    class ByteArrayInit
    {
        static public byte[] GetByteArray()
        {
            var bytes = new byte[] { };
            return bytes;
        }
    }
}
