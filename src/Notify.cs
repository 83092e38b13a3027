using System;

/// <summary>
/// アプリ内通知
/// </summary>
[Serializable]
class Notify
{
	/// <summary>
	/// メッセージ
	/// </summary>
	public string Message;

	/// <summary>
	/// Flag carried with the notice, stored as given.
	/// </summary>
	public bool IsBattle;
}
