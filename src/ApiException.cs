using System;

/// <summary>
/// サーバーが返したエラー。Message は ErrorModel の表示文字列（エラーコード込み）。
/// </summary>
public class ApiException : Exception
{
    public ErrorModel error;

    public ApiException(ErrorModel error) : base(error.ToString())
    {
        this.error = error;
    }
}
