/*
 * Shows a card illustration on a sprite. SetMasterData stores the card, and the texture methods
 * then load its image into _illust at the size GetImageSize returns.
 */
using Assets;
using System.Collections;
using UniRx;
using UnityEngine;

namespace Battle
{
    public class BattleSummon : MonoBehaviour
    {
        [SerializeField]
        protected SpriteRenderer _illust;

        private MasterCardModel _card;

        public FieldController Field { get; set; }

        /// <summary>
        /// カードマスター情報をセットする
        /// </summary>
        public void SetMasterData(MasterCardModel master)
        {
            // A null master leaves the previously stored card in place.
            if (master == null)
            {
                return;
            }

            if (_card == master)
            {
                return;
            }

            _card = master;
        }

        /// <summary>
        /// Needs SetMasterData to have stored a card first. It starts the load without waiting for
        /// it.
        /// </summary>
        public void SetTexture()
        {
            SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), _illust).Subscribe();
        }

        public IEnumerator SetTextureCoroutine(bool sync = false)
        {
            // With sync the coroutine waits until the texture is set; otherwise it starts the load
            // and returns after one frame.
            if (sync)
            {
                yield return SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), _illust).StartAsCoroutine();
            }
            else
            {
                SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(_card.ImgPath, GetImageSize(), _illust).Subscribe();
                yield return null;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can choose another size; the base class uses B.
        /// </summary>
        protected virtual ImageSize GetImageSize()
        {
            return ImageSize.B;
        }
        
    }
}
