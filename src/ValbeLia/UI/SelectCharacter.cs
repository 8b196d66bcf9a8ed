/*
 * Runs the character-selection window: one avatar at a time from a configured list, paged with
 * next/previous buttons or a horizontal swipe, with a row of markers that highlights the current
 * entry and its neighbours. Start asks the server for the owned-character list once per run, and
 * the Character message handler uses the reply to pick the owned entry and move on. The select
 * button becomes Buy or Select for each type depending on ownership. Sprites go into a static
 * path-keyed cache that is cleared when the window is disabled, cancelled or left. The last viewed
 * type is kept in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Message;
using static Networking.Connection;
using UnityEngine.EventSystems;
using System;
using Character = Networking.Message.Character;

namespace ValbeLia.UI
{
    public class SelectCharacter : BluredWindow, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Order matters: index i here must match child i of _markerPanel and sets the
        /// next/previous order.
        /// </summary>
        [SerializeField]
        List<CharacterTypes> _avaliableCharacters;    
        
        [SerializeField]
        Image _avatarImage;
        [SerializeField]
        Image _nameImage;
        [SerializeField]
        RectTransform _markerPanel;

        [SerializeField]
        Button _selectButton;

        [SerializeField]
        Text _selectButtonText;

        [SerializeField]
        CustomMultilineText _descriptionText;

        Shared.Character.Info _currentCharInfo;

        const float IconFadeLengthStart = 0;
        const float IconFadeLengthDefault = .5f;
        /// <summary>
        /// Alpha given to the markers beside the current one; the current marker gets 1 and every
        /// other marker 0.
        /// </summary>
        const float MarkerNeighborAlpha = .15f;

        /// <summary>
        /// 0 for the first show after Start, so the avatar appears without a fade; the
        /// next/previous buttons raise it to 0.5 s.
        /// </summary>
        float _iconFadeLength = IconFadeLengthStart;
        /// <summary>
        /// Static, so it stays true once any instance has received a list; later windows reuse the
        /// stored list and send no new request.
        /// </summary>
        static bool isCharacterListReceived = false;
        const int MinSwipe = 50;
        Vector2 _swipeDir;

        /// <summary>
        /// Overwritten in Start from PlayerPrefs or with the first available type.
        /// </summary>
        CharacterTypes _lastActive = CharacterTypes.Stone;
        /// <summary>
        /// Keyed by resource path. An entry can hold null when the load found no asset, which stops
        /// that path from being requested again until the cache is cleared.
        /// </summary>
        public static Dictionary<string, Sprite> SpriteList = new Dictionary<string, Sprite>();

        /// <summary>
        /// Routes to CharacterListState so the received list outlives this window.
        /// </summary>
        public static List<Shared.Character.Info> CharacterInfoList
        {
            get
            {
                return CharacterListState.CharacterInfoList;
            }
            set
            {
                CharacterListState.CharacterInfoList = value;
            }
        }

        #region Initialization

        void OnEnable()
        {
            // Unsubscribed in OnDisable, so a disabled window does not react to Character
            // messages.
            Client.EventSystem.CharacterEvent += OnCharacter;
        }

        void OnDisable()
        {
            Client.EventSystem.CharacterEvent -= OnCharacter;
            // Sprites are dropped whenever the window goes inactive, so they are loaded again when
            // it next opens.
            SpriteList.Clear();
        }

        IEnumerator Start()
        {
            _avatarImage.enabled = false;
            _nameImage.enabled = false;

            // GetInt returns 0 when the key was never saved, so that cast value goes through the
            // availability check below.
            _lastActive = (CharacterTypes)PlayerPrefs.GetInt("LastCharacter");
            _lastActive = _avaliableCharacters.Contains(_lastActive) ? _lastActive : _avaliableCharacters[0];

            // Sent only once per run because of the static flag; the reply arrives through
            // OnCharacter.
            if (!isCharacterListReceived)
            {
                Client.Send(new Character { OpCode = Character.OperationCodes.ListRequest });
            }
            // Waits for the avatar sprite so the first ShowCharacter finds it in the cache and
            // shows it without delay.
            yield return LoadIcons(_lastActive);

            // Must run before ShowCharacter, whose marker fades expect the highlight children to
            // be active and transparent.
            MarkerPanelInitialization();

            ShowCharacter(_lastActive);
        }

        void MarkerPanelInitialization()
        {
            // Child 1 of each marker is its highlight; it starts active but fully transparent, and
            // UpdateMarkerPanel fades it.
            foreach (Transform t in _markerPanel)
            {
                t.GetChild(1).GetComponent<Graphic>().canvasRenderer.SetAlpha(0f);
                t.GetChild(1).gameObject.SetActive(true);
            }
        }
        #endregion
        /// <summary>
        /// Sends a Set request carrying only the character ID; the server's Set reply then moves
        /// this window on through NextState.
        /// </summary>
        public static void SelectById(int characterID)
        {
            Client.Send(new Character
            {
                OpCode = Character.OperationCodes.Set,
                CharacterInfo = new Shared.Character.Info
                {
                    CharacterID = characterID
                }
            });
        }

        /// <summary>
        /// Зачитывает входящие сообщения сообщение о наборе аватаров
        /// </summary>
        void OnCharacter(Character message)
        {
            // Stores the list and the funds, then picks the owned entry of the last viewed type,
            // or else the first owned one.
            if (message.OpCode == Character.OperationCodes.ListResponse)
            {
                CharacterInfoList = message.CharacterInfoList;
                isCharacterListReceived = true;
                if (MainState.Instance)
                {
                    MainState.Instance.SetFunds(message.Gold, message.Cristals);
                }
                else
                {
                    Debug.LogWarning("Can't to save  player funds, MainState instance is not found.");
                }
                _currentCharInfo = CharacterInfoList.Find((ci) => ci.CharacterType == _lastActive);
                if (_currentCharInfo == null && CharacterInfoList.Count > 0)
                {
                    _currentCharInfo = CharacterInfoList[0];
                }
                // Any owned character makes the window select it and go on at once; the player
                // sees the picker only when the list is empty.
                if (_currentCharInfo != null)
                {
                    SelectCurrentCaracter();
                }
                else
                {
                    // With an empty list the first available type is shown; UpdateUI then wires
                    // the button to SelectFirstCharacter.
                    ShowCharacter(_avaliableCharacters[0]);
                }
            }
            // The server confirmed a selection; stopping everything first cancels any pending page
            // change before leaving.
            if (message.OpCode == Character.OperationCodes.Set)
            {
                StopAllCoroutines();
                StartCoroutine("NextState");
            }
            if (message.OpCode == Character.OperationCodes.NoEnoughtFunds)
            {
                // The reply's Gold is negative by the amount still needed, so a Gold of -50 reads
                // as 50 more Gold required.
                MessageBox.Show("Не хватает ресурсов на покупку товара. Требуется еще " + (-message.Gold) + " Gold.");
            }
        }

        IEnumerator ChangeCharacterDelayed(CharacterTypes characterType)
        {
            // Starts the avatar load and the ButtonDelay wait together, so a switch takes the
            // longer of the two.
            YieldInstruction iconsAwait = StartCoroutine(LoadIcons(characterType));
            yield return new WaitForSeconds(ButtonDelay);
            yield return iconsAwait;
            ShowCharacter(characterType);
        }

        void ShowCharacter(CharacterTypes characterType)
        {
            // Needs the previous _lastActive to fade out its markers, so it has to run before the
            // field is overwritten.
            UpdateMarkerPanel(_lastActive, characterType);
            _lastActive = characterType; //Обновляем текущий элемент выбора
            PlayerPrefs.SetInt("LastCharacter", (int)characterType);
            UpdateUI(characterType);
            AnimateUI();


            // Cached sprites apply at once; otherwise ApplyAfterLoad loads them, and the image
            // turns on only once its sprite is set.
            Sprite sourceSprite;
            if (SpriteList.TryGetValue("SelectCharacter/" + characterType, out sourceSprite))
            {
                _avatarImage.sprite = sourceSprite;
                _avatarImage.enabled = true;
            }
            else
            {
                StartCoroutine(ApplyAfterLoad(_avatarImage, "SelectCharacter/" + characterType));
            }
            // LoadIcons preloads only the avatar, so the name image usually goes through
            // ApplyAfterLoad the first time a type is shown.
            if (SpriteList.TryGetValue("CharacterName/" + characterType, out sourceSprite))
            {
                _nameImage.sprite = sourceSprite;
                _nameImage.enabled = true;
            }
            else
            {
                StartCoroutine(ApplyAfterLoad(_nameImage, "CharacterName/" + characterType));
            }
        }

        static IEnumerator LoadIcons(CharacterTypes characterType)
        {
            // Yielding each IEnumerator runs it as a nested coroutine, one after another; the list
            // holds only the avatar path.
            foreach (IEnumerator yi in new List<IEnumerator> { LoadIcon("SelectCharacter/" + characterType) })
            {
                yield return yi;
            }
        }

        static IEnumerator LoadIcon(string path)
        {
            // The result is stored even when the asset is null, so a missing path is not loaded
            // again until SpriteList is cleared.
            if (!SpriteList.ContainsKey(path))
            {
                ResourceRequest request = Resources.LoadAsync<Sprite>(path);
                yield return request;
                SpriteList[path] = request.asset as Sprite;
            }
        }

        IEnumerator ApplyAfterLoad(Image target, string sourcePath)
        {
            yield return LoadIcon(sourcePath);
            // Relies on LoadIcon having added the key; a missing resource leaves a null sprite on
            // an enabled image.
            target.sprite = SpriteList[sourcePath];
            target.enabled = true;
        }

        void SelectCurrentCaracter()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            // Saves both the type and the server's ID for this character before NextState leaves
            // the window.
            PlayerPrefs.SetInt("LastCharacter", (int)_currentCharInfo.CharacterType);
            PlayerPrefs.SetInt("CharacterId", _currentCharInfo.CharacterID);
            StopAllCoroutines();
            StartCoroutine("NextState");
        }

        void BuyCharacter()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            Debug.Log("Starts the Buy Character menu.");
            StopAllCoroutines();
            // The callback reads _lastActive when it runs, not at the moment of the click, and
            // sends a Create request for that type.
            TransactionState.ConfigFactory(_lastActive + " аватар", 10, () =>
            {
                Client.Send(new Character
                {
                    OpCode = Character.OperationCodes.Create,
                    CharacterInfo = new Shared.Character.Info
                    {
                        CharacterType = _lastActive
                    }
                });
            });
            // Switches to the purchase screen after ButtonDelay.
            StartCoroutine("ActivateLinkDelayed", "OnBuy");
        }

        void SelectFirstCharacter()
        {
            // Used when the player owns no character yet; sends CreateFirst for the type on
            // screen.
            Client.Send(new Character
            {
                OpCode = Character.OperationCodes.CreateFirst,
                CharacterInfo = new Shared.Character.Info
                {
                    CharacterType = _lastActive
                }
            });
        }

        #region ButtonHandlers
        /// <summary>
        /// Обрабатывает нажатие кнопки следующего аватара
        /// </summary>
        public void OnNextButton()
        {
            // From now on pages fade in over 0.5 s.
            _iconFadeLength = IconFadeLengthDefault;
            var lastItemIndex = _avaliableCharacters.IndexOf(_lastActive);
            StopAllCoroutines();
            // At the last entry nothing changes, though running coroutines, such as a pending
            // image load, are still stopped.
            if (lastItemIndex < _avaliableCharacters.Count - 1)
            {
                AudioManager.Play(AudioManager.SoundType.Flipping);
                StartCoroutine("ChangeCharacterDelayed", _avaliableCharacters[lastItemIndex + 1]);
            }
        }

        /// <summary>
        /// Обрабатывает нажатие кнопки предыдущего аватара
        /// </summary>
        public void OnPrevButton()
        {
            _iconFadeLength = IconFadeLengthDefault;
            var lastItemIndex = _avaliableCharacters.IndexOf(_lastActive);
            StopAllCoroutines();
            if (lastItemIndex > 0)
            {
                AudioManager.Play(AudioManager.SoundType.Flipping);
                StartCoroutine("ChangeCharacterDelayed", _avaliableCharacters[lastItemIndex - 1]);
            }
        }

        /// <summary>
        /// Обрабатывает нажатия на кнопку отмены 
        /// подтверждения состояния
        /// </summary>
        public void OnCancelButton()
        {
            // Clears the cache, stops every coroutine and turns the attributes view back on before
            // the delayed switch to the OnCancel link.
            AudioManager.Play(AudioManager.SoundType.Close);
            SpriteList.Clear(); // Очищаем кэш
            StopAllCoroutines();
            AttributesState.SetVisibleState(true);
            StartCoroutine("ActivateLinkDelayed", "OnCancel");
        }

        public void OnInfoButton(GameObject sender)
        {
            // TransformPoint turns the point 16 units above the button's local origin into world
            // space; the tooltip text is looked up for the type on screen.
            Tooltip.Show(sender.transform.TransformPoint(new Vector3(0, 16)), CharacterListState.Char2Special[_lastActive]);
        }
        #endregion

        /// <summary>
        /// Отложенное изменение состояния интерфейса
        /// </summary>
        /// <param name="link">Зачение изменения состояния объекта</param>
        IEnumerator ActivateLinkDelayed(string link)
        {
            // Waits ButtonDelay on scaled game time, then activates the link without the screen
            // fade NextState uses.
            yield return new WaitForSeconds(ButtonDelay);
            transform.parent.GetComponent<Linker>().ActivateLink(link, false);
        }

        void UpdateMarkerPanel(CharacterTypes lastCharacter, CharacterTypes newCharacter)
        {
            // Four times the button delay; ButtonDelay is inherited from BluredWindow.
            var blendTime = ButtonDelay * 4;
            int itemsCount = _avaliableCharacters.Count;
            var lastCharIndex = _avaliableCharacters.IndexOf(lastCharacter);
            // Fades out the old marker and its neighbours first, because the new marker's fades
            // below must win where they overlap.
            _markerPanel.GetChild(lastCharIndex).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0f, blendTime, false);
            //Если это не последний элемент - очищаем соседний справа
            if (lastCharIndex < itemsCount - 1)
            {
                _markerPanel.GetChild(lastCharIndex + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0f, blendTime, false);
            }
            //Если это не первый элемент - очищаем соседний слева
            if (lastCharIndex > 0)
            {
                _markerPanel.GetChild(lastCharIndex - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0f, blendTime, false);
            }
            //Обновляем новый символ
            var newCharIndex = _avaliableCharacters.IndexOf(newCharacter);
            // Moving from index 2 to index 3: markers 1, 2 and 3 fade to 0, then 3 goes to 1 while
            // 2 and 4 go to 0.15, the later CrossFadeAlpha replacing the earlier one.
            _markerPanel.GetChild(newCharIndex).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(1f, blendTime, false);
            //Если это не последний элемент - включаем соседний справа
            if (newCharIndex < itemsCount - 1)
            {
                _markerPanel.GetChild(newCharIndex + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(MarkerNeighborAlpha, blendTime, false);
            }
            //Если это не первый элемент - включаем соседний слева
            if (newCharIndex > 0)
            {
                _markerPanel.GetChild(newCharIndex - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(MarkerNeighborAlpha, blendTime, false);
            }
        }

        void UpdateUI(CharacterTypes characterType)
        {
            // The description changes even before the server list arrives; only the button waits
            // for the list.
            _descriptionText.text = CharacterListState.CharacterToDescription[characterType];
            // Until the list arrives nothing says whether the type is owned, so the button stays
            // hidden.
            if (CharacterInfoList == null)
            {
                _selectButton.gameObject.SetActive(false);
                return;
            }
            _currentCharInfo = CharacterInfoList.Find((ci) => ci.CharacterType == characterType);
            // With a non-empty list, a type the player does not own offers Buy.
            if (_currentCharInfo == null && CharacterInfoList.Count > 0)
            {
                _selectButtonText.text = "Купить";
                // Clears the handler from the previous page so that one click never runs two
                // actions; listeners set in the inspector are kept.
                _selectButton.onClick.RemoveAllListeners();
                _selectButton.onClick.AddListener(BuyCharacter);
            }
            else
            {
                _selectButtonText.text = "Выбрать";
                _selectButton.onClick.RemoveAllListeners();
                // An empty list routes the button to SelectFirstCharacter; otherwise the owned
                // entry found above is selected.
                if (CharacterInfoList.Count > 0)
                {
                    _selectButton.onClick.AddListener(SelectCurrentCaracter);
                }
                else
                {
                    _selectButton.onClick.AddListener(SelectFirstCharacter);
                }
            }
            _selectButton.gameObject.SetActive(true);
        }

        void AnimateUI()
        {
            // With a positive fade length both images start transparent and fade in on scaled
            // time; with 0 they are shown at full alpha at once.
            if (_iconFadeLength > 0)
            {
                //Прячем аватарки
                _avatarImage.canvasRenderer.SetAlpha(0.0f);
                _avatarImage.CrossFadeAlpha(1.0f, _iconFadeLength, false);

                _nameImage.canvasRenderer.SetAlpha(0.0f);
                _nameImage.CrossFadeAlpha(1.0f, _iconFadeLength, false);
            }
            else
            {
                //Показываем аватарку
                _avatarImage.canvasRenderer.SetAlpha(1.0f);
                _nameImage.canvasRenderer.SetAlpha(1.0f);
            }
        }

        IEnumerator NextState()
        {
            // Clears the cache and waits one frame before the fade that moves on to the OnSelect
            // link.
            SpriteList.Clear();
            yield return null;
            ScreenFader.FadeAndExecute(() => transform.parent.GetComponent<Linker>().ActivateLink("OnSelect", true));
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;

            // Only X counts: -120 gives -2, a left drag, which shows the next character; -30 gives
            // 0 and nothing happens.
            int swipe = (int)_swipeDir.x / MinSwipe;

            if (swipe < 0)
            {
                OnNextButton();
            }
            else if (swipe > 0)
            {
                OnPrevButton();
            }
            _swipeDir = Vector2.zero;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Sums the movement of every drag event; OnEndDrag adds the last one, judges the total
            // and resets it.
            _swipeDir += eventData.delta;
        }
    }
}
