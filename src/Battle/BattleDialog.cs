/*
 * Opens the battle screen's dialogs through the UIManager singleton and passes the player's choice
 * back to callers. Most flows build a data object, call ShowDialog with it, yield until
 * WaitForDecide finishes, call HideDialog, and only then run any callback. The void Open methods
 * wrap these coroutines in StartCoroutine, so the caller returns at once. The public IEnumerator
 * methods let another coroutine wait on the result. Card and skill lookups read the CardManager
 * and MasterDataRepository singletons; when nothing is found they log an error and open no dialog.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class BattleDialog : MonoBehaviour
    {
        [SerializeField] private InputController inputController;
        [SerializeField] private BattleEnergyDialog battleEnergyDialog;
        [SerializeField] private BattleCardDetailDialog battleCardDetailDialog;

        /// <summary>
        /// This and the other void coroutine wrappers return before the player decides, so results
        /// reach the caller only through the yes, no or callback actions.
        /// </summary>
        public void OpenMenuDialog()
        {
            StartCoroutine(OpenMenuDialogCoroutine());
        }

        public void OpenEnergyDialog()
        {
            StartCoroutine(OpenEnergyDialogCoroutine());
        }

        public void OpenCurrentCardDetailDialog(BattleCardItem card)
        {
            StartCoroutine(OpenCurrentCardDetailDialogCoroutine(card));
        }

        public void OpenLogDialog()
        {
            StartCoroutine(OpenLogDialogCoroutine());
        }

        public void OpenMessageDialog(string message, Action callback = null)
        {
            var data = new BattleSingleDialogData
            {
                message = message,
            };
            StartCoroutine(OpenMessageDialogCoroutine(data, callback));
        }

        public void OpenTriggerUseConfirmDialog(MasterCardModel cardModel, Action yes = null, Action no = null)
        {
            StartCoroutine(OpenTriggerUseConfirmDialogCoroutine(cardModel, yes, no));
        }

        public void OpenGiveUpConfirmDialog(Action yes = null, Action no = null)
        {
            StartCoroutine(OpenGiveUpConfirmDialogCoroutine(yes, no));
        }

        /// <summary>
        /// These three card-model detail methods call the serialized battleCardDetailDialog
        /// directly instead of going through UIManager.
        /// </summary>
        public void OpenCardDetailDialog(MasterCardModel cardModel)
        {
            battleCardDetailDialog.Open(cardModel, false, false);
        }

        public void OpenAttackCardDetailDialog(MasterCardModel cardModel)
        {
            battleCardDetailDialog.OpenAttack(cardModel);
        }

        public void OpenTriggerCardDetailDialog(MasterCardModel cardModel)
        {
            battleCardDetailDialog.OpenTrigger(cardModel);
        }

        private IEnumerator OpenMenuDialogCoroutine()
        {
            // This is the only UIManager flow here that does not call HideDialog after the
            // decision.
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleMenu, null, false);
            yield return dialog.WaitForDecide();
        }

        private IEnumerator OpenEnergyDialogCoroutine()
        {
            // With zero energies the coroutine ends before any dialog is shown.
            if (SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.energies.Count == 0)
            {
                yield break;
            }

            var data = new BattleEnergyDialogData
            {
                cards = SingletonMonoBehaviour<BattleManager>.Instance.PlayerData.energies,
            };
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleEnergy, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        }

        public IEnumerator OpenCurrentCardDetailDialogCoroutine(BattleCardItem card)
        {
            var data = new BattleCurrentCardDetailDialogData
            {
                card = card,
            };
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleCardDetail, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        }

        /// <summary>
        /// Shares its name with the MasterCardModel overload but returns IEnumerator, so it runs
        /// only when yielded from a coroutine or passed to StartCoroutine; an unknown selectId logs
        /// an error and shows nothing.
        /// </summary>
        public IEnumerator OpenCardDetailDialog(long selectId)
        {
            var card = SingletonMonoBehaviour<CardManager>.Instance.GetCard(selectId);
            if (card == null)
            {
                Debug.LogError($"card is null. selectId: {selectId}");
                yield break;
            }
            yield return OpenCurrentCardDetailDialogCoroutine(card);
        }

        public IEnumerator OpenCardSkillDialog(int cardId, int skillId)
        {
            // Array.Find scans MasterCards linearly and returns the first match or null; the card
            // is checked before the skill, so when both are missing only the card error is logged.
            var card = Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards, x => x.CardId == cardId);
            if (card == null)
            {
                Debug.LogError($"card is null. cardId: {cardId}");
                yield break;
            }
            var skill = Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterSkills, x => x.SkillId == skillId);
            if (skill == null)
            {
                Debug.LogError($"skill is null. skillId: {skillId}");
                yield break;
            }
            yield return OpenCardSkillDialogCoroutine(card, skill);
        }

        public IEnumerator OpenCardSkillDialogCoroutine(MasterCardModel card, MasterSkillModel skill)
        {
            var data = new BattleCardSkillDialogData
            {
                card = card,
                skill = skill,
            };
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleCardSkill, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        }

        private IEnumerator OpenLogDialogCoroutine()
        {
            var data = new BattleLogDialogData
            {
            };
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleLog, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
        }

        private IEnumerator OpenMessageDialogCoroutine(BattleSingleDialogData data, Action callback = null)
        {
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleSingle, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

            // The callback runs after HideDialog, whichever decision closed the single-button
            // dialog.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Shared by both confirm flows: yes runs on DecisionType.Yes and no on DecisionType.No,
        /// both after the dialog is hidden; any other decision value calls neither.
        /// </summary>
        private IEnumerator OpenConfirmDialogCoroutine(BattleDoubleDialogData data, Action yes = null, Action no = null)
        {
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.BattleDouble, data, false);
            yield return dialog.WaitForDecide();
            SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

            if (dialog.decisionType == DecisionType.Yes)
            {
                if (yes != null)
                {
                    yes();
                }
            }
            else if (dialog.decisionType == DecisionType.No)
            {
                if (no != null)
                {
                    no();
                }
            }
        }

        private IEnumerator OpenTriggerUseConfirmDialogCoroutine(MasterCardModel cardModel, Action yes = null, Action no = null)
        {
            var triggerSkill = cardModel.GetMasterTriggerSkill();
            // With no trigger skill, or a Timing other than "on_trigger_use", the coroutine ends
            // without a dialog and neither yes nor no is called.
            if (triggerSkill == null || triggerSkill.Timing != "on_trigger_use")
            {
                yield break;
            }
            var message = triggerSkill.Description;

            var data = new BattleDoubleDialogData
            {
                title = "アシスト効果",
                message = message,
                posiviteSpriteType = BattleDoubleDialogData.AssistSprite
            };

            // In a tutorial battle the negative button is made non-interactable, so the player
            // cannot pick it.
            if (SingletonMonoBehaviour<BattleManager>.Instance.IsTutorialBattle)
            {
                data.negativeInteractable = false;
            }

            yield return OpenConfirmDialogCoroutine(data, yes, no);
        }

        private IEnumerator OpenGiveUpConfirmDialogCoroutine(Action yes = null, Action no = null)
        {
            var data = new BattleDoubleDialogData
            {
                title = string.Empty,
                message = "ギブアップをしますか？",
                posiviteSpriteType = BattleDoubleDialogData.GiveupSprite
            };
            yield return OpenConfirmDialogCoroutine(data, yes, no);
        }

        /// <summary>
        /// This and the two timeout methods only pick a fixed message and reuse
        /// OpenMessageDialogCoroutine, so their callback also runs after the dialog is hidden.
        /// </summary>
        public IEnumerator OpenEnemyGiveUpDialogCoroutine(Action callback = null)
        {
            var data = new BattleSingleDialogData
            {
                message = "対戦相手がギブアップしました。"
            };
            yield return OpenMessageDialogCoroutine(data, callback);
        }

        public IEnumerator OpenTimeoutDialogCoroutine(Action callback = null)
        {
            var data = new BattleSingleDialogData
            {
                message = "通信が切断されたことにより敗北しました。"
            };
            yield return OpenMessageDialogCoroutine(data, callback);
        }

        public IEnumerator OpenEnemyTimeoutDialogCoroutine(Action callback = null)
        {
            var data = new BattleSingleDialogData
            {
                message = "対戦相手の通信が切断されたことにより勝利しました。"
            };
            yield return OpenMessageDialogCoroutine(data, callback);
        }
    }
}
