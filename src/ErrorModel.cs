/*
 * Holds a server error's message, code, selected ID and candidate IDs, mapped from snake_case
 * keys. ToString gives the code, a newline, then the message.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class ErrorModel
{

    [DataMember(Name = "message")]
    public string Message;

    [DataMember(Name = "code")]
    public int Code;

    [DataMember(Name = "select_id")]
    public int selectId;

    [DataMember(Name = "candidates")]
    public int[] candidates;


    public override string ToString()
    {
        return string.Format("エラーコード：{0}" + "\n" + "{1}", Code, Message);
    }
}
