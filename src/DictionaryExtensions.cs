/*
 * Dictionary lookups that fall back to a caller-supplied default when a key is absent.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtensions
{
	/// <summary>
	/// Key に対応する値が存在するかを確認する。
	/// 対応する値が存在しなかった場合は既定値を出力する。
	/// </summary>
	/// <param name="source"></param>
	/// <param name="key"></param>
	/// <param name="value"></param>
	/// <param name="defaultValue"></param>
	/// <returns></returns>
	public static bool TryGetValueOrDefault<TKey, TValue>(
		this IDictionary<TKey, TValue> source, TKey key, out TValue value, TValue defaultValue = default(TValue))
	{
		// A null dictionary throws ArgumentNullException; a missing key leaves value as
		// defaultValue and returns false.
		if (source == null) { throw new ArgumentNullException(); }

		if (source.TryGetValue(key, out value)) { return true; }
		value = defaultValue;
		return false;
	}

	public static TValue GetValueOrDefault<TKey, TValue>(
		this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue = default(TValue))
	{
		TValue value;
		// The found flag is discarded, so a stored value equal to the default cannot be told apart
		// from a missing key.
		TryGetValueOrDefault(source, key, out value, defaultValue);
		return value;
	}
}
