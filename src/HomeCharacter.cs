/*
 * A MessagePack object that holds one character's texture, JSON text and other raw byte arrays,
 * and serializes itself to bytes.
 */
using MessagePack;

[MessagePackObject]
public class HomeCharacter : IExcelToMessage
{
    /// <summary>
    /// The Key numbers fix each member's position in the serialized data.
    /// </summary>
    [Key(0)]
    public byte[] texture { get; set; }
    [Key(1)]
    public string json { get; set; }
    [Key(2)]
    public byte[] moc3  { get; set; }
    [Key(3)]
    public byte[] awb  { get; set; }
    [Key(4)]
    public byte[] acb  { get; set; }
    [Key(5)]
    public byte[] asset  { get; set; }

    public byte[] Serialize()
    {
        return MessagePackSerializer.Serialize(this);
    }
}
