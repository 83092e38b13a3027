/*
 * Shows a deck pile as a count label plus a stack of up to five card objects, cloning the one
 * scene card to fill the rest of the stack. Set, Add and Remove all go through the Count setter,
 * so the label and the visible stack change together. LoadDeck applies the sleeve image to the
 * scene card before building the stack. PlayEffectsAndAddCount raises the count by one when the
 * flying-card effect arrives.
 */
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;

namespace Battle {
  public class DeckController : MonoBehaviour {
    [SerializeField] private Effect effect;
    [SerializeField] private bool isSelf;
    [SerializeField] private TextMeshPro deckText;

    [SerializeField] private GameObject deckCard;

    /// <summary> デッキ表示用オブジェクトリスト </summary>
    private GameObject[] deckCardList;
    /// <summary> デッキ枚数表示の最大数 </summary>
    private const int DECK_MAX = 5;

    private int count;
    public int Count {
      get { return count; }
      // If Count is set before LoadDeck has run, the setter builds the stack itself. Visibility
      // changes only when the new value is below DECK_MAX: a count of 3 shows indices 0 to 2 and
      // hides 3 and 4. Any count of five or more leaves the stack as it was.
      private set {
        count = value;
        deckText.text = string.Empty + value;
        if (deckCardList == null) {
          DeckStack();
        }

        if (value < DECK_MAX) {
          for (var i = 0; i < DECK_MAX; i++) {
            if (deckCardList[i] == null) {
              Debug.LogWarning("DeckCardList null index=" + i);
              continue;
            }

            deckCardList[i].SetActive(i < value);
          }
        }
      }
    }
    [SerializeField] private ParticleSystem drawCardEffect;

    /// <summary>
    /// Index 0 reuses the scene card itself. Each clone goes under the same parent and sits 0.05
    /// higher per index, so index 4 is 0.2 above the original.
    /// </summary>
    private void DeckStack() {
      deckCardList = new GameObject[DECK_MAX];
      deckCardList[0] = deckCard;
      for (var i = 1; i < DECK_MAX; i++) {
        deckCardList[i] = Instantiate(deckCard);
        deckCardList[i].transform.parent = deckCard.transform.parent.transform;
        deckCardList[i].transform.position =
          new Vector3(
            deckCard.transform.position.x,
            deckCard.transform.position.y + i * 0.05f,
            deckCard.transform.position.z);
      }
    }

    public void Set(int value) {
      Count = value;
    }

    public void Add() {
      Count++;
    }

    public void Remove() {
      Count--;
    }

    public IEnumerator LoadDeck(PlayerData player) {
      var sleeveModel = player.GetMasterCardSleeve();
      var illust = deckCard.GetComponent<SpriteRenderer>();
      yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(
        sleeveModel.ImgPath, ImageSize.S, illust).StartAsCoroutine();

      // This runs after the sleeve load, so the clones are copied from the card as it stands once
      // the texture call has finished.
      DeckStack();
    }

    public void DrawCardEffect() {
      drawCardEffect.Play();
    }

    public Vector3 GetPosition() {
      return deckCard.transform.position;
    }

    public IEnumerator PlayEffectsAndAddCount(Vector3 effectStartPosition) {
      // The effect ends half a unit above the deck top. Add is passed as the callback, so the
      // count rises only once the particle arrives.
      var effectEndPosition = GetPosition() + new Vector3(0, 0.5f, 0);
      yield return effect.PlaySendCardsEffectCoroutine(
        effectStartPosition,
        effectEndPosition,
        Add);
    }
  }
}
