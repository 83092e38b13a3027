/*
 * Builds battle commands as a BattleApiCommand plus string arguments keyed by the constants below.
 * The helpers format field ids and select ids into those arguments.
 */
using System;
using System.Collections.Generic;

namespace Battle {
	[Serializable]
	// # バトルのキューの契約情報
	public class CommandQueue{
		public const string GETKEY_BATTLE_TYPE = "btl_type";
		public const string GETKEY_BATTLE_TARGET_ID = "btl_target";
		public const string GETKEY_BATTLE_PLACE_ID = "btl_place";
		public const string GETKEY_BATTLE_SELECT_ID = "select_id";
		public const string GETKEY_BATTLE_PLACE_ATTACKER = "btl_attacker";
		public const string GETKEY_BATTLE_PLACE_TARGET = "btl_place_target";

		public BattleApiCommand command;
		public Dictionary<string, string> args;

		public CommandQueue (BattleApiCommand command, Dictionary<string, string> args = null){
			this.command = command;
			// args is kept as given, so a command built without arguments holds null rather than
			// an empty dictionary.
			this.args = args;
		}


		// #カード配置ヘルパー
		public static CommandQueue CreatePlace(int fieldId, long selectId) {
			// Example: fieldId 2 and selectId 1001 give btl_place = 2 and select_id = 1001.
			var args = new Dictionary<string, string>() {
				{ GETKEY_BATTLE_PLACE_ID, fieldId.ToString() },
				{ GETKEY_BATTLE_SELECT_ID, selectId.ToString() },
			};
			return new CommandQueue(BattleApiCommand.PLACE, args);
		}
		// #攻撃ヘルパー
		public static CommandQueue CreateAttack(int attackerFieldId, int defenderFieldId) {
			var args = new Dictionary<string, string>() {
				{ GETKEY_BATTLE_PLACE_ATTACKER, attackerFieldId.ToString() },
				{ GETKEY_BATTLE_PLACE_TARGET, defenderFieldId.ToString() },
			};
			return new CommandQueue(BattleApiCommand.ATTACK, args);
		}
		// #フィールドに置いたトリガースキルを発生ヘルパー
		public static CommandQueue CreateTrigger(int fieldId) {
			var args = new Dictionary<string, string>() {
				{ GETKEY_BATTLE_PLACE_ID, fieldId.ToString() }
			};
			return new CommandQueue(BattleApiCommand.TRIGGER, args);
		}
		// #ユニットのロック
		public static CommandQueue CreateLock(int fieldId) {
			var args = new Dictionary<string, string>() {
				{ GETKEY_BATTLE_PLACE_ID, fieldId.ToString() }
			};
			return new CommandQueue(BattleApiCommand.LOCK, args);
		}
		// #エナジー選択ヘルパー
		public static CommandQueue CreateSelect(BattleApiCommand command, Dictionary<string, string> args, int selectId, int targetId) {
			// Example: selectId 3 and targetId 12 add select_for_3 = 12.
			var key = "select_for_" + selectId;
			var value = targetId.ToString();
			// args must not be null. It is changed in place and the same dictionary goes to the
			// new command, so the caller and the command share its entries.
			if (args.ContainsKey(key)) {
				// A repeated key is logged as an exception, but the call still continues.
				UnityEngine.Debug.LogException(new ArgumentException()); //選択エネルギーが重なっている
				args[key] = value; //同じキーが渡された場合は上書き（処理落ちしない限り発動はしないはず）
			} else {
				args.Add(key, value);
			}
			return new CommandQueue(command, args);
		}
	}
}
