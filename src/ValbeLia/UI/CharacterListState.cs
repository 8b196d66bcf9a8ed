/*
 * Drives a character-selection screen: the player flips through a fixed, ordered list of character
 * types with buttons or horizontal swipes, and each change updates the portrait, name image,
 * description text, a row of position markers and either a select or a buy button. Ownership data
 * comes from the server as a list response and is held in the static CharacterInfoList, which a
 * static handler and the per-instance OnCharacter both fill. Sprites are loaded asynchronously
 * from Resources into the static SpriteList cache, which is cleared when the screen is left.
 * Select, buy and list requests go out through Connection.Client, and a server Set reply moves the
 * UI on through the parent Linker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using Networking;
using static Networking.Message;

using Shared;
using Character = Networking.Message.Character;
using Info = Shared.Character.Info;

namespace ValbeLia.UI
{
    public class CharacterListState : MonoBehaviour, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Shared delay in seconds: it holds back a character change and a cancel link, and four
        /// times it (0.4 s) is the marker fade time.
        /// </summary>
        private static float ButtonDelay = 0.1f;

        private static float IconFadeLengthStart = 0;
        private static float IconFadeLengthDefault = 0.5f;
        /// <summary>
        /// Icon fade length used by AnimateUI: reset to 0 on enable so the first character appears
        /// at once, and raised to 0.5 s by the next and previous buttons so later changes fade in.
        /// </summary>
        private float _iconFadeLength = IconFadeLengthStart;
        /// <summary>
        /// Target alpha for the markers on either side of the active one, so the active marker is
        /// at 1 and its neighbours dimmed to 0.15.
        /// </summary>
        private static float MarkerNeighborAlpha = 0.15f;

        /// <summary>
        /// Static so that LoadList can fill it before any instance exists; it stays null until the
        /// first list response, and UpdateUI hides both action buttons while it is null.
        /// </summary>
        public static List<Info> CharacterInfoList = null;
        /// <summary>
        /// Indexed directly by UpdateUI, so every type that can be shown must have an entry or the
        /// lookup throws.
        /// </summary>
        public static Dictionary<CharacterTypes, string> CharacterToDescription = new Dictionary<CharacterTypes, string>
        {
            {
                CharacterTypes.Null,
                "Something is wrong here, call the admins."
            },
            {
                CharacterTypes.Fire,
                        "  Огонь – самая опустошительная   \n" +
                        "   стихия и самая непредсказуемая,\n" +
                        "  это подтвердит каждый, кто хотел\n" +
                        "     согреться у костра, но сжёг лес.\n" +
                        "    Блейз, так же разрушителен и\n" +
                        "     неудержим, как и питающая его\n" +
                        " сила, и ведёт бой, стремясь одолеть\n" +
                        "    врага прямолинейными атаками.\n" +
                        "   Уловки не нужны: огонь пожрёт всё!\n" +
                        "  Было бы чему гореть!"
            },
            {
                CharacterTypes.Stone,
                        "Любое стихийное бедствие – пожар,\n" +
                        " ураган, потоп – приходит и уходит, а\n" +
                        "   земля всегда остается. Время – \n" +
                        " величайший разрушитель, но даже ему\n" +
                        "нужны миллионы лет, чтобы справиться\n" +
                        "   со скалой. Кобл давно усвоил: бои\n" +
                        " и сражения выигрывает не тот, кто\n" +
                        "сильнее бьет или быстрее двигается.\n" +
                        "  Чтобы стать победителем, стоит\n" +
                        "остаться на ногах к тому моменту,\n" +
                        " когда все остальные уже пали!"
            },
            {
                CharacterTypes.Forest,
                        " Крохотный росток мал и слаб – но\n" +
                        "  способен пробиться сквозь камень.\n" +
                        " Природу нельзя победить окончательно: \n" +
                        "  она всегда возвращает свои позиции,\n" +
                        " захватывая ещё недавно такие людные\n" +
                        "   города и замки. Лиан воплощает\n" +
                        "  в себе эту черту своей стихии, и её\n" +
                        "    противники, как правило, слишком\n" +
                        "   поздно начинают понимать, что за\n" +
                        "  кажущейся слабостью скрывается\n" +
                        " настоящая неотвратимость..."
            },
            {
                CharacterTypes.Air,
                        " Ураган быстр и скоротечен. Ему не \n" +
                        " надо много времени, чтобы причинить\n" +
                        "   колоссальный ущерб, и его способ\n" +
                        "  действия совершенно несложен: \n" +
                        "   скорость и масса – вот всё, что\n" +
                        "    нужно для сокрушения преграды.\n" +
                        "   Айрин действует в гармонии со\n" +
                        "  стихией, и её план боя очень прост:  \n" +
                        " набрать разгон и победить врага до\n" +
                        "того, как враг сможет победить её!"
            },
            {
                CharacterTypes.Water,
                        " Вода – самая изменчивая из стихий и\n" +
                        "самая неуязвимая, хоть ей и недостаёт\n" +
                        "  прочности камня или разрушения\n" +
                        "   пламени. Рэйна приспосабливается\n" +
                        " к любым условиям поединка, словно вода,\n" +
                        "  неизменно повторяющая форму любого\n" +
                        " сосуда, и драться с ней – всё равно,\n" +
                        "что бичевать воду. Измотать противника,\n" +
                        "  вынудив нанести множество пустых\n" +
                        "ударов, и взять победу из его ослабевших\n" +
                        " рук – что может быть проще?"
            },
            {
                CharacterTypes.Lightning,
                        "   Энергия везде: в распускающемся\n" +
                        "   цветке, в рождении вулкана, во\n" +
                        "  вспышке молнии. Движение, удар\n" +
                        "   кулаком, уклонение – поединок, по\n" +
                        "  своей сути, состоит из манипуляций\n" +
                        "    с энергией. Шейк, как истинный\n" +
                        "   адепт своей стихии, пошёл ещё\n" +
                        "  дальше: он способен не только\n" +
                        " передать энергию, но и отнимать её,\n" +
                        "а умение отыскать в себе скрытые\n" +
                        " резервы, принесло ему, уже не одну\n" +
                        "  сотню побед!"
            },
            {
                CharacterTypes.Metal,
                "ohgod."
            },
            {
                CharacterTypes.Ice,
                "qwdkpoqkdpwo."
            }
        };

        /// <summary>
        /// Read by OnInfoButton for the tooltip text of the currently shown type.
        /// </summary>
        public static Dictionary<CharacterTypes, string> Char2Special = new Dictionary<CharacterTypes, string>
        {
            {
                CharacterTypes.Null,
                "Something is wrong here, call the admins."
            },
            {
                CharacterTypes.Fire,
                        "  Описание особенностей Огонька описание особенностей Огонька описание особенностей Огонька"
            },
            {
                CharacterTypes.Stone,
                        "  Описание особенностей Камня описание особенностей Камня описание особенностей Камня"
            },
            {
                CharacterTypes.Forest,
                        "  Описание особенностей Травы описание особенностей Травы описание особенностей Травы"
            },
            {
                CharacterTypes.Air,
                        "  Описание особенностей Воздуха описание особенностей Воздуха описание особенностей Воздуха"
            },
            {
                CharacterTypes.Water,
                        "  Описание особенностей Воды описание особенностей Воды описание особенностей Воды"
            },
            {
                CharacterTypes.Lightning,
                        "  Описание особенностей Молнии описание особенностей Молнии описание особенностей Молнии"
            },
            {
                CharacterTypes.Metal,
                "ohgod."
            },
            {
                CharacterTypes.Ice,
                "qwdkpoqkdpwo."
            }
        };

        /// <summary>
        /// Sprite cache keyed by resource path, such as "SelectCharacter/" plus the enum name; it
        /// is shared by every instance and cleared on cancel and before the next state.
        /// </summary>
        public static Dictionary<string, Sprite> SpriteList = new Dictionary<string, Sprite>();

        public static Dictionary<CharacterTypes, string> CharacterType2Name = new Dictionary<CharacterTypes, string>
        {
            {CharacterTypes.Null, string.Empty},
            {CharacterTypes.Fire, "Блейз"},
            {CharacterTypes.Forest, "Лиана"},
            {CharacterTypes.Lightning, "Шейк"},
            {CharacterTypes.Stone, "Кобл"},
            {CharacterTypes.Air, @"ветра"},
            {CharacterTypes.Water, @"воды"}
        };

        /// <summary>
        /// Order matters: it sets the next and previous order and maps each type to the marker
        /// child of the same index in _markerPanel. It must not be empty, since Start falls back to
        /// First().
        /// </summary>
        [SerializeField] private List<CharacterTypes> _avaliableCharacters;
        [SerializeField] private Image _avatarImage;
        [SerializeField] private Image _nameImage;
        [SerializeField] private RectTransform _markerPanel;
        [SerializeField] private Button _selectButton;
        [SerializeField] private Text _selectButtonText;
        [SerializeField] private Button _buyButton;
        [SerializeField] private Text _buyPriceText;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private CustomMultilineText _descriptionText;

        /// <summary>
        /// Server record for the shown type, set by UpdateUI; it is non-null whenever the select
        /// button is active, which SelectCurrentCaracter relies on.
        /// </summary>
        private Info _currentCharInfo;
        /// <summary>
        /// Type currently shown; it only changes in ShowCharacter, so during a delayed change it
        /// still holds the previous type.
        /// </summary>
        private CharacterTypes _lastActive = CharacterTypes.Stone;

        void OnEnable()
        {
            _iconFadeLength = IconFadeLengthStart;
            // The subscription lives only while the object is enabled, matching the removal in
            // OnDisable, so a disabled screen gets no server events.
            Connection.Client.EventSystem.CharacterEvent += OnCharacter;
        }

        void OnDisable()
        {
            Connection.Client.EventSystem.CharacterEvent -= OnCharacter;
        }

        void Start()
        {
            _avatarImage.enabled = false;
            _nameImage.enabled = false;
            // A missing key reads as 0, and any stored value not in the available list falls back
            // to the first available type.
            _lastActive = (CharacterTypes) PlayerPrefs.GetInt("LastCharacter");
            _lastActive = _avaliableCharacters.Contains(_lastActive) ? _lastActive : _avaliableCharacters.First();
            
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(BuyCharacter);

            _selectButton.onClick.RemoveAllListeners();
            _selectButton.onClick.AddListener(SelectCurrentCaracter);

            foreach (Transform markerTransform in _markerPanel)
            {
                // Child 1 of each marker is its highlight graphic: it starts fully transparent but
                // active, so UpdateMarkerPanel can fade it in with CrossFadeAlpha.
                markerTransform.GetChild(1).GetComponent<Graphic>().canvasRenderer.SetAlpha(0);
                markerTransform.GetChild(1).gameObject.SetActive(true);
            }

            // With no current character the list is requested now and cancel is hidden; otherwise
            // the shown type is the current character's, which overrides the saved preference.
            if (MainState.CharacterInfo == null)
            {
                LoadList();
                _cancelButton.gameObject.SetActive(false);
            }
            else
            {
                _lastActive = MainState.CharacterInfo.CharacterType;
            }
            // On this first call old and new type are the same, so UpdateMarkerPanel fades that
            // marker out and then straight back to 1, and the later call sets the result.
            ShowCharacter(_lastActive);
        }

        public static void LoadList()
        {
            // Removing before adding keeps exactly one static handler registered, however often
            // LoadList is called.
            Connection.Client.EventSystem.CharacterEvent -= OnCharacterStatic;
            Connection.Client.EventSystem.CharacterEvent += OnCharacterStatic;
            Connection.Client.Send(new Character {OpCode = Character.OperationCodes.ListRequest}, true);
        }

        /// <summary>
        /// Handles list responses when no enabled instance is subscribed; with an enabled instance,
        /// both this and OnCharacter run for the same message.
        /// </summary>
        private static void OnCharacterStatic(Character message)
        {
            if (message.OpCode == Character.OperationCodes.ListResponse)
            {
                CharacterInfoList = message.CharacterInfoList;

                if (MainState.Instance)
                    MainState.Instance.SetFunds(message.Gold, message.Cristals);
            }
        }

        private void OnCharacter(Character message)
        {
            if (message.OpCode == Character.OperationCodes.ListResponse)
            {
                CharacterInfoList = message.CharacterInfoList;
                // Redraws the buttons for the shown type now that ownership is known.
                UpdateUI(_lastActive);
                
                if(MainState.Instance)
                    MainState.Instance.SetFunds(message.Gold, message.Cristals);
            }

            if (message.OpCode == Character.OperationCodes.Set)
            {
                // Cancels any pending character change or icon load before the screen switches;
                // NextState is started by name, so StopAllCoroutines is what ends it.
                StopAllCoroutines();
                StartCoroutine("NextState");
            }

            if (message.OpCode == Character.OperationCodes.NoEnoughtFunds)
            {
                // The shortfall shown is the negated Cristals field, so a value of -30 displays as
                // 30.
                MessageBox.Show(@"Не хватает ресурсов на покупку персонажа. Требуется еще " + (-message.Cristals) + @" Рубинов.");
            }
        }

        IEnumerator ChangeCharacterDelayed(CharacterTypes characterType)
        {
            // The icons load as a separate coroutine while the delay runs, so the change happens
            // after the longer of 0.1 s and the load time, not their sum.
            YieldInstruction iconsAwait = StartCoroutine(LoadIcons(characterType));

            yield return new WaitForSeconds(ButtonDelay);
            // Yielding a started Coroutine waits until it finishes; if the sprites are already
            // cached it finishes almost at once.
            yield return iconsAwait;

            ShowCharacter(characterType);
        }

        private void ShowCharacter(CharacterTypes characterType)
        {
            // Must run before _lastActive is overwritten, since it needs the old type to fade the
            // old markers out.
            UpdateMarkerPanel(_lastActive, characterType);
            _lastActive = characterType;
            UpdateUI(characterType);
            AnimateUI();

            // Saved so that Start can reopen on this type next time.
            PlayerPrefs.SetInt("LastCharacter", (int) characterType);

            Sprite avatar;
            if (SpriteList.TryGetValue("SelectCharacter/" + characterType, out avatar))
            {
                _avatarImage.sprite = avatar;
                _avatarImage.enabled = true;
            }
            else
            {
                // Cache miss: the image stays as it is until the sprite is loaded, and
                // ApplyAfterLoad then assigns and enables it.
                StartCoroutine(ApplyAfterLoad(_avatarImage, "SelectCharacter/" + characterType));
            }

            Sprite nameSprite;
            if (SpriteList.TryGetValue("CharacterName/" + characterType, out nameSprite))
            {
                _nameImage.sprite = nameSprite;
                _nameImage.enabled = true;
            }
            else
            {
                StartCoroutine(ApplyAfterLoad(_nameImage, "CharacterName/" + characterType));
            }
        }

        /// <summary>
        /// Static so it can preload a type's two sprites from anywhere; the two loads run one after
        /// another, because a yielded IEnumerator runs to the end before the loop continues.
        /// </summary>
        public static IEnumerator LoadIcons(CharacterTypes characterType)
        {
            List<IEnumerator> loadIcons = new List<IEnumerator>()
            {
                LoadIcon("SelectCharacter/" + characterType),
                LoadIcon("CharacterName/" + characterType)
            };

            foreach (var iLoadIcon in loadIcons)
            {
                yield return iLoadIcon;
            }
        }
        private static IEnumerator LoadIcon(string path)
        {
            // A cached path costs nothing; an asset that is missing or not a Sprite is stored as
            // null, so the path counts as cached afterwards.
            if (!SpriteList.ContainsKey(path))
            {
                ResourceRequest request = Resources.LoadAsync<Sprite>(path);
                yield return request;
                SpriteList[path] = request.asset as Sprite;
            }
        }

        private IEnumerator ApplyAfterLoad(Image target, string sourcePath)
        {
            yield return LoadIcon(sourcePath);
            // Reads the cache filled by LoadIcon just above.
            target.sprite = SpriteList[sourcePath];
            target.enabled = true;
        }

        void SelectCurrentCaracter()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            // Uses the record found by UpdateUI; the select button is only active when that record
            // is non-null.
            SelectCharacter(_currentCharInfo.CharacterID);
        }

        public static void SelectCharacter(int characterID)
        {
            // Sends only the ID; a Set reply comes back through OnCharacter and starts NextState.
            Connection.Client.Send(new Character
                                {
                                    OpCode = Character.OperationCodes.Set,
                                    CharacterInfo = new Info
                                                        {
                                                            CharacterID = characterID
                                                        }
                                }, true);
        }

        void BuyCharacter()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            // Stops a pending character change so the Create request is for the type on screen,
            // which is still _lastActive.
            StopAllCoroutines();
            if (Shared.Character.NewCharacterCost > MainState.Instance.GetCristals())
            {
                // Shows the missing amount: a cost of 100 with 40 held asks for 60 more.
                BuyResourcesMessage.Show(BuyResourcesMessage.CurrencyType.Cristalls, (Shared.Character.NewCharacterCost - MainState.Instance.GetCristals()));
                return;
            }
           
            // Requests the shown type; the outcome comes back through OnCharacter as a list, a
            // funds error or a Set reply.
            Connection.Client.Send(new Character
            {
                OpCode = Character.OperationCodes.Create,
                CharacterInfo = new Info
                {
                    CharacterType = _lastActive
                }
            }, true);
        
        }

        public void OnNextButton()
        {
            _iconFadeLength = IconFadeLengthDefault;
            // IndexOf gives -1 for a type not in the list, which passes the check below and moves
            // to index 0.
            int currentCharacterIndex = _avaliableCharacters.IndexOf(_lastActive);
            StopAllCoroutines();
            // At the last type nothing is started, but the pending change is still stopped and the
            // fade length is still raised.
            if (currentCharacterIndex < _avaliableCharacters.Count - 1)
            {
                AudioManager.Play(AudioManager.SoundType.Flipping);
                // Started by name with one argument, so StopAllCoroutines on the next press
                // cancels it along with the icon load it started.
                StartCoroutine("ChangeCharacterDelayed", _avaliableCharacters[currentCharacterIndex + 1]);
            }
        }

        public void OnPrevButton()
        {
            _iconFadeLength = IconFadeLengthDefault;
            int currentCharacterIndex = _avaliableCharacters.IndexOf(_lastActive);
            StopAllCoroutines();
            // At the first type, or with a type not in the list (-1), nothing is started.
            if (currentCharacterIndex > 0)
            {
                AudioManager.Play(AudioManager.SoundType.Flipping);
                StartCoroutine("ChangeCharacterDelayed", _avaliableCharacters[currentCharacterIndex - 1]);
            }
        }

        public void OnCancelButton()
        {
            AudioManager.Play(AudioManager.SoundType.Close);
            // Clears the shared cache so sprites are loaded again when the screen is next shown.
            SpriteList.Clear();
            StopAllCoroutines();
            AttributesState.SetVisibleState(true);
            // The link fires after ButtonDelay, by which time the close sound has started.
            StartCoroutine("ActivateLinkDelayed", "OnCancel");
        }

        public void OnInfoButton(GameObject sender)
        {
            // The point 16 units above the sender in its local space is turned into world space
            // for the tooltip.
            Tooltip.Show(
                                sender.transform.TransformPoint(new Vector3(0, 16)),
                                Char2Special[_lastActive]);
        }

        private IEnumerator ActivateLinkDelayed(string link)
        {
            yield return new WaitForSeconds(ButtonDelay);
            // The parent must carry a Linker, or GetComponent returns null and this call throws.
            transform.parent.GetComponent<Linker>().ActivateLink(link, false);
        }

        /// <summary>
        /// Markers share indices with _avaliableCharacters: the old marker and its two neighbours
        /// fade to 0, then the new marker goes to 1 and its neighbours to MarkerNeighborAlpha. When
        /// the two groups overlap, the fade-in calls come later and set the final targets. For
        /// example, moving from index 2 to 3 fades 1, 2 and 3 out, then 3 to 1 and 2 and 4 to 0.15.
        /// </summary>
        private void UpdateMarkerPanel(CharacterTypes lastCharacter, CharacterTypes newCharacter)
        {
            float fadeTime = ButtonDelay * 4;
            int elementsCount = _avaliableCharacters.Count;

            int currentCharacterIndex = _avaliableCharacters.IndexOf(lastCharacter);
            _markerPanel.GetChild(currentCharacterIndex).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
            // Bounds checks keep the end markers from reaching past the panel, as at index 0,
            // which has no left neighbour.
            if (currentCharacterIndex < elementsCount - 1)
            {
                _markerPanel.GetChild(currentCharacterIndex + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
            }
            if (currentCharacterIndex > 0)
            {
                _markerPanel.GetChild(currentCharacterIndex - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(0, fadeTime, false);
            }

            currentCharacterIndex = _avaliableCharacters.IndexOf(newCharacter);
            _markerPanel.GetChild(currentCharacterIndex).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(1f, fadeTime, false);
            if (currentCharacterIndex < elementsCount - 1)
            {
                _markerPanel.GetChild(currentCharacterIndex + 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(MarkerNeighborAlpha, fadeTime, false);
            }
            if (currentCharacterIndex > 0)
            {
                _markerPanel.GetChild(currentCharacterIndex - 1).GetChild(1).GetComponent<Graphic>().CrossFadeAlpha(MarkerNeighborAlpha, fadeTime, false);
            }
        }

        private void UpdateUI(CharacterTypes characterType)
        {
            // The description is set even before any list has arrived.
            _descriptionText.text = CharacterToDescription[characterType];

            if (CharacterInfoList == null)
            {
                _selectButton.gameObject.SetActive(false);
                _buyButton.gameObject.SetActive(false);
                return;
            }

            // Find returns null when the player owns no character of this type, which selects the
            // buy branch.
            _currentCharInfo = CharacterInfoList.Find(ci => ci.CharacterType == characterType);
            if (_currentCharInfo == null)
            {
                _buyPriceText.text = Shared.Character.NewCharacterCost.ToString(); 
                _buyButton.gameObject.SetActive(true);
                _selectButton.gameObject.SetActive(false);
            }
            else
            {
                // The label reads "selected" for the character already set in MainState, and
                // "select" for any other owned one.
                if (MainState.CharacterInfo != null && MainState.CharacterInfo.CharacterType == _currentCharInfo.CharacterType)
                {
                    _selectButtonText.text = "Выбран";
                }
                else
                {
                    _selectButtonText.text = "Выбрать";
                }
                _selectButton.gameObject.SetActive(true);
                _buyButton.gameObject.SetActive(false);
            }
        }

        private void AnimateUI()
        {
            // With a length of 0 (the first show after enabling) the images are set fully opaque
            // at once; otherwise they restart from 0 so every change fades in visibly.
            if (_iconFadeLength > 0)
            {
                _avatarImage.canvasRenderer.SetAlpha(0);
                _avatarImage.CrossFadeAlpha(1, _iconFadeLength, false);

                _nameImage.canvasRenderer.SetAlpha(0);
                _nameImage.CrossFadeAlpha(1, _iconFadeLength, false);
            }
            else
            {
                _avatarImage.canvasRenderer.SetAlpha(1);
                _nameImage.canvasRenderer.SetAlpha(1);
            }
        }

        private IEnumerator NextState()
        {
            // Waiting one frame after clearing the cache puts the link switch on the next frame.
            SpriteList.Clear();
            yield return null;
            transform.parent.GetComponent<Linker>().ActivateLink("OnSelect", true);
        }
        #region swipe actions
        /// <summary>
        /// Horizontal distance in pixels one swipe step needs.
        /// </summary>
        const int MinSwipe = 50;
        Vector2 _swipeDir;
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;

            // Integer division truncates toward zero, so a drag under 50 pixels either way does
            // nothing; a drag of x = -120 gives -2, which counts as next, and +75 gives 1, which
            // counts as previous.
            int swipe = ((int) _swipeDir.x)/MinSwipe;

            if (swipe < 0)
                OnNextButton();
            else if(swipe > 0)
                OnPrevButton();

            // Reset so the next drag starts from zero.
            _swipeDir = Vector2.zero;
        }
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Collects the movement of the whole drag, which OnEndDrag reads once when the drag
            // ends.
            _swipeDir += eventData.delta;
        }
        #endregion
    }
}
