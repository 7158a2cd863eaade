/*
 * Immutable wrapper around one int that only code inside the assembly can create or read.
 */
namespace ProtoBuf
{
    public struct SubItemToken
    {
        internal readonly int value;
        internal SubItemToken(int value)
        {
            this.value = value;
        }
    }
}
