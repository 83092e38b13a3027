// Written by hand in the shape mpc (MessagePack-CSharp 1.x) generates for HomeCharacter: an array of
// its six [Key] members in key order.

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
namespace MessagePack.Formatters
{
    using System;
    using MessagePack;

    /// <summary>
    /// Maps HomeCharacter to a MessagePack array by position: 0 texture, 1 json, 2 moc3, 3 awb, 4
    /// acb, 5 asset. Serialize and Deserialize must use the same order, or data written by one
    /// lands in the wrong fields of the other.
    /// </summary>
    public sealed class HomeCharacterFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::HomeCharacter>
    {
        /// <summary>
        /// Writes at offset into bytes, which the inner formatters may enlarge through the ref, and
        /// returns the number of bytes written.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::HomeCharacter value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null object becomes the single nil byte, so the method returns 1.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The fixarray header is one byte and holds a count of at most 15; the count must
            // match the six writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            offset += formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref bytes, offset, value.texture, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.json, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref bytes, offset, value.moc3, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref bytes, offset, value.awb, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref bytes, offset, value.acb, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref bytes, offset, value.asset, formatterResolver);
            // Bytes written from the start, header included.
            return offset - startOffset;
        }

        public global::HomeCharacter Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker reads as a null object and consumes exactly that one byte.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The stored length, not the constant six, drives the loop: a shorter array leaves the
            // missing members null, and a longer one has its extra items skipped.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            var __texture__ = default(byte[]);
            var __json__ = default(string);
            var __moc3__ = default(byte[]);
            var __awb__ = default(byte[]);
            var __acb__ = default(byte[]);
            var __asset__ = default(byte[]);

            for (int i = 0; i < length; i++)
            {
                // Position in the array is the key, matching the order written by Serialize.
                var key = i;

                switch (key)
                {
                    case 0:
                        __texture__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __json__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __moc3__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 3:
                        __awb__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 4:
                        __acb__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 5:
                        __asset__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Items past index 5 are stepped over without being decoded; ReadNextBlock
                        // returns their size.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
                // Each branch leaves readSize at the size of the item it read, which moves offset
                // onto the next item.
                offset += readSize;
            }

            // readSize is reused for the total bytes consumed, array header included, which the
            // caller needs in order to move past this object.
            readSize = offset - startOffset;

            // Members are kept in locals until the whole array is read, and only then copied onto
            // a new object.
            var ____result = new global::HomeCharacter();
            ____result.texture = __texture__;
            ____result.json = __json__;
            ____result.moc3 = __moc3__;
            ____result.awb = __awb__;
            ____result.acb = __acb__;
            ____result.asset = __asset__;
            return ____result;
        }
    }
}
#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
