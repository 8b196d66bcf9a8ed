/*
 * Drives a combo-preview window over a blurred backdrop. At start it gathers the fighter's Combo
 * persistent effects into a list, and a slider, or a vertical swipe that moves the slider, picks
 * one entry. Picking an entry runs UpdateUI, which loads the combo's three ability icons and its
 * effect icon in parallel into a static sprite cache, writes the effect descriptions at once and
 * applies the icons together after a short delay. ShowSlowly and HideSlowly time the blur fade
 * against the form showing and hiding. The back and upgrade buttons stop every running coroutine
 * and hand control to the parent Linker.
 */
using Networking;
using static Networking.Message;
using System.Collections;
using System.Collections.Generic;
using CombatSystem;
using static CombatSystem.Encounter;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ValbeLia.UI
{
    public class ComboState : MonoBehaviour, IEndDragHandler, IDragHandler
    {
        //Визуальный слой
        [SerializeField]
        Slider _abilitySlider;

        [SerializeField]
        Text _headerText;

        [SerializeField]
        Image _ability0Image,
            _ability1Image,
            _ability2Image,
            _debuffImage;
        [SerializeField]
        CustomMultilineText _debuffText;
        [SerializeField]
        CustomMultilineText _indentText;

        [SerializeField]
        Image blurImage;

        //Временные данные
        const float ButtonDelay = .1f;
        /// <summary>
        /// Length in seconds of the blur fade-in; a closing runs the fade-out for ShowTime *
        /// RemoveTimeMult = 0.56 s.
        /// </summary>
        const float ShowTime = .4f;
        const float ShowFormAfter = .333f;
        /// <summary>
        /// 0.4 - 0.333 ≈ 0.067 s; HideSlowly scales it by RemoveTimeMult, so the form's children
        /// hide about 0.093 s into the 0.56 s blur fade-out.
        /// </summary>
        const float HideFormAfter = ShowTime - ShowFormAfter;
        const float RemoveTimeMult = 1.4f;

        const float IconFadeLengthStart = 0;
        const float IconFadeLengthDefault = .3f;
        /// <summary>
        /// Reset to 0 on every enable and raised to IconFadeLengthDefault after the first slider
        /// move; LoadSprite is the only method here that reads it as its cross-fade time.
        /// </summary>
        float _iconFadeLength = IconFadeLengthStart;

        /// <summary>
        /// Minimum vertical drag, in pointer-delta units, before a swipe moves the slider one step.
        /// </summary>
        const int MinSwipe = 50;
        Vector2 _swipeDir;

        List<string> _abilityList;
        CharacterTypes _characterType;
        Shared.Character.FighterAttributes _fighterAttributes;
        /// <summary>
        /// Filled once in Start; the slider value is used directly as an index into this list.
        /// </summary>
        List<PersistentEffect.Combo> _comboList;
        /// <summary>
        /// Lets ShowForm skip the work when the form is already shown; HideForm clears it.
        /// </summary>
        bool _isVisisble;

        //Кологика   
        /// <summary>
        /// Запускает процесс показа
        /// </summary>
        void Start()
        {
            // The cache is static on AsyncRequest<Sprite>, so this new dictionary replaces
            // whatever an earlier window left. It has to exist before any request's Start or
            // GetRusult runs, because both index it without a null check.
            AsyncRequest<Sprite>.LoadedCash = new Dictionary<string, Sprite>();
            //Инициализируем список композиций
            _characterType = MainState.CharacterInfo.CharacterType;
            _fighterAttributes = MainState.Fighter.Attributes;
            _abilityList = MainState.Fighter.Abilities;
            _comboList = new List<PersistentEffect.Combo>(10);
            //Инициализируем интерфейс
            foreach (var abilityName in _abilityList)
            {
                // Only the caster-side compound effects are searched. Combos are added in
                // ability-list order and then in effect order, and that order is what the slider
                // steps through.
                Ability srcAbility = Ability.AbilityNameToAbility[abilityName];
                var compundEffectList = srcAbility.CasterCompoundEffects.FindAll((ce) => ce is CompoundEffect.CompoundPersistentEffect);
                foreach (var compundEffect in compundEffectList)
                {
                    var persistentEffect = ((CompoundEffect.CompoundPersistentEffect)compundEffect).PersistentEffect;
                    if (persistentEffect is PersistentEffect.Combo)
                    {
                        _comboList.Add((PersistentEffect.Combo)persistentEffect);
                    }
                }
            }
            // Three combos give a slider range of 0..2; with one combo or none the range is 0..0.
            _abilitySlider.maxValue = Mathf.Max(_comboList.Count - 1, 0);
            StartCoroutine(ShowSlowly());
        }

        void OnEnable()
        {
            _iconFadeLength = IconFadeLengthStart;
        }

        /// <summary>
        /// Обновляет соаержимое окна
        /// </summary>
        IEnumerator UpdateUI(int comboId)
        {
            // comboId comes from the slider value, whose range Start sets from _comboList; each
            // combo must list at least three abilities for the lookups below. A fighter with no
            // combo gets the form with nothing in it.
            if (_comboList.Count == 0)
            {
                ShowForm();
                yield break;
            }
            // Holds the coroutines for the four loads; each is yielded in turn below, so the
            // method goes on only after all of them finish.
            PersistentEffect.Combo comboEffect = _comboList[comboId];
            List<YieldInstruction> awaitList = new List<YieldInstruction>();
            List<AsyncRequest<Sprite>> requestList = new List<AsyncRequest<Sprite>>();
            // Taken before any load starts, so the ButtonDelay wait below counts from the moment
            // this entry was picked.
            float startTime = Time.time;
            //Загружаем иконки
            AsyncRequest<Sprite> spriteRequest = new AsyncRequest<Sprite>
            {
                Path = "Icons/" + Ability.AbilityNameToAbility[comboEffect.ComboList[0]].Icon,
                Apply = ar => _ability0Image.sprite = ar.GetRusult()
            };
            // Each load starts at once, so the four run side by side. Apply is only stored here;
            // it runs after all loads finish, so the icons change together.
            awaitList.Add(StartCoroutine(spriteRequest.Start()));
            requestList.Add(spriteRequest);

            spriteRequest = new AsyncRequest<Sprite>
            {
                Path = "Icons/" + Ability.AbilityNameToAbility[comboEffect.ComboList[1]].Icon,
                Apply = ar => _ability1Image.sprite = ar.GetRusult()
            };
            awaitList.Add(StartCoroutine(spriteRequest.Start()));
            requestList.Add(spriteRequest);

            spriteRequest = new AsyncRequest<Sprite>
            {
                Path = "Icons/" + Ability.AbilityNameToAbility[comboEffect.ComboList[2]].Icon,
                Apply = ar => _ability2Image.sprite = ar.GetRusult()
            };
            awaitList.Add(StartCoroutine(spriteRequest.Start()));
            requestList.Add(spriteRequest);
            // Effect icon: the first persistent effect on the target side wins, then the first on
            // the caster side. With none, a combo that has other caster effects gets ComboBuff; a
            // combo with no caster effects keeps the default Combo icon.
            CompoundEffect cpe = null;
            if (comboEffect.TargetCompoundEffects != null)
            {
                cpe = comboEffect.TargetCompoundEffects.Find((ce) => ce is CompoundEffect.CompoundPersistentEffect);
            }
            if (cpe == null && comboEffect.CasterCompoundEffects != null)
            {
                cpe = comboEffect.CasterCompoundEffects.Find((ce) => ce is CompoundEffect.CompoundPersistentEffect);
            }
            var defaulPath = "Icons/PersistentEffect/Combo";
            string path = defaulPath;

            if (cpe != null)
            {
                var effectType = ((CompoundEffect.CompoundPersistentEffect)cpe).EffectType;
                path = "Icons/" + PersistentEffect.GetEffectByType(effectType).Icon;
            }
            else if (comboEffect.CasterCompoundEffects != null && comboEffect.CasterCompoundEffects.Count > 0)
            {
                path = "Icons/PersistentEffect/ComboBuff";
            }

            spriteRequest = new AsyncRequest<Sprite>
            {
                Path = path,
                Apply = ar => _debuffImage.sprite = ar.GetRusult()
            };
            awaitList.Add(StartCoroutine(spriteRequest.Start()));
            requestList.Add(spriteRequest);

            // The description changes now, before the icon loads are awaited, so text can update a
            // moment before the icons do.
            UpdateComboDescription(comboEffect);

            foreach (YieldInstruction yi in awaitList)
            {
                yield return yi;
            }
            // Pads the update to at least ButtonDelay after startTime. If the loads already took
            // longer, the remaining time is zero or negative and no further timed wait is added.
            yield return new WaitForSeconds(startTime + ButtonDelay - Time.time);
            // GetRusult reads the sprite back from the cache; a path that failed to load is
            // missing there, so that image gets a null sprite.
            foreach (AsyncRequest<Sprite> r in requestList)
            {
                r.Apply(r);
            }
            // Runs after the icons are set, so a first opening shows the form with its final
            // content.
            ShowForm();
        }

        /// <summary>
        /// Обновляет отображение описания комбо
        /// </summary>
        /// <param name="comboEffect">Сформированное комбо</param>
        void UpdateComboDescription(PersistentEffect.Combo comboEffect)
        {
            // Both texts are rebuilt from scratch so that their lines stay paired: each entry in
            // _debuffText has a matching dash block in _indentText.
            _debuffText.text = string.Empty;
            _indentText.text = string.Empty;
            var fighter = GetFighter();
            if (comboEffect.TargetCompoundEffects != null)
            {
                // Target-side effects are listed before caster-side ones. Persistent effects use
                // their GetTextForCaster text; the others use the compound effect's own GetText.
                foreach (var compoundEffect in comboEffect.TargetCompoundEffects)
                {
                    if (compoundEffect is CompoundEffect.CompoundPersistentEffect)
                    {
                        AddDescriptionEntry(((CompoundEffect.CompoundPersistentEffect)compoundEffect).PersistentEffect.GetTextForCaster(fighter));
                    }
                    else
                    {
                        AddDescriptionEntry(compoundEffect.GetText(fighter));
                    }
                }
            }
            if (comboEffect.CasterCompoundEffects != null)
            {
                foreach (var compoundEffect in comboEffect.CasterCompoundEffects)
                {
                    if (compoundEffect is CompoundEffect.CompoundPersistentEffect)
                    {
                        AddDescriptionEntry(((CompoundEffect.CompoundPersistentEffect)compoundEffect).PersistentEffect.GetTextForCaster(fighter));
                    }
                    else
                    {
                        AddDescriptionEntry(compoundEffect.GetText(fighter));
                    }
                }
            }
        }

        /// <summary>
        /// Добавляет запись в описание компо
        /// Внимание! Размещает текст для записи таким образом, чтобы его перенос не работал
        /// </summary>
        /// <param name="text">Текст с записью</param>
        void AddDescriptionEntry(string text)
        {
            // Lays out the entry with _debuffText's generation settings at its current rect size,
            // only to learn how many lines the entry wraps into.
            var myGenerator = new TextGenerator(text.Length);
            Vector2 rectSize = _debuffText.transform.GetComponent<RectTransform>().rect.size;
            myGenerator.Populate(text, _debuffText.GetComponent<Text>().GetGenerationSettings(rectSize));

            int linesCount = myGenerator.lineCount;
            // An entry that wraps to 3 lines gives "-\n\n": a dash beside its first line and blank
            // lines for the rest, so the next dash lines up with the next entry.
            string indentText = "-" + new string('\n', linesCount - 1);

            // The same separator goes into both texts so the two columns move down by the same
            // number of lines.
            string paragraph = _debuffText.text.Length > 0 ? "\n" : string.Empty; //Если текст не первый

            _debuffText.text += paragraph + text;
            _indentText.text += paragraph + indentText;
        }

        /// <summary>
        /// Загружает изображение из ресурсов с именем resoursePath и 
        /// присваивает его объекту targetImage, после чего выполняет fade in
        /// </summary>
        IEnumerator LoadSprite(Image targetImage, string resoursePath)
        {
            //Запускаем процесс скрытия изображения с целью в последующем сделать показ с затуханием.
            targetImage.canvasRenderer.SetAlpha(0.0f);
            // Hides the image first so the cross-fade starts from transparent. The sprite is
            // replaced only when the load found an asset; the fade runs either way, instantly
            // while _iconFadeLength is 0.
            ResourceRequest request = Resources.LoadAsync<Sprite>(resoursePath);
            yield return request;
            if(request.asset)
                targetImage.sprite = request.asset as Sprite;
            targetImage.CrossFadeAlpha(1f, _iconFadeLength, true);
        }

        /// <summary>
        /// Медленно отображает форму и управляет её смягчением
        /// </summary>
        IEnumerator ShowSlowly()
        {
            // Starts from a hidden form, so the only thing visible at first is the blur fading in.
            HideForm();
            // Lets the blur image catch pointer input while the window opens, before ShowForm sets
            // it again.
            blurImage.raycastTarget = true;
            StartCoroutine(BlurAnimation(ShowTime, true));
            // UpdateUI waits ButtonDelay itself, so the form appears about ShowFormAfter seconds
            // after the blur starts. Started by name, so that a slide stops it alone.
            yield return new WaitForSeconds(ShowFormAfter - ButtonDelay);
            StartCoroutine("UpdateUI", (int)_abilitySlider.value);
        }

        /// <summary>
        /// Медленно скрывает форму и управляет её смягчением 
        /// перед возвращением управления родительскому линкеру для запуска цели
        /// </summary>
        IEnumerator HideSlowly(string linkerItemName)
        {
            // Invoke is a separate timer and keeps running after StopAllCoroutines.
            Invoke("HideForm", HideFormAfter * RemoveTimeMult);
            // The link to the next screen is activated only after the full 0.56 s blur fade-out.
            yield return StartCoroutine(BlurAnimation(ShowTime * RemoveTimeMult, false));
            //Запускам результирующую цель
            transform.parent.GetComponent<Linker>().ActivateLink(linkerItemName, false);
        }

        /// <summary>
        /// Корутина управления смягчением
        /// </summary>
        /// <param name="length">Продолжительность</param>
        /// <param name="isShow">True - показать, false - скрыть</param>
        IEnumerator BlurAnimation(float length, bool isShow)
        {
            // Works on a copy so that animating _Size changes only this image. The show target is
            // the material's own _Size value; a hide starts from whatever _Size is current.
            Material blurMat = new Material(blurImage.material);
            blurImage.material = blurMat;
            // A material without _Size ends the coroutine at once, so HideSlowly then activates
            // its link with no delay.
            if (blurMat.HasProperty("_Size"))
            {
                //Добираемся до   параметра размытия размытия
                float startBlurSize = isShow ? 0 : blurMat.GetFloat("_Size");
                float targetBlurSize = isShow ? blurMat.GetFloat("_Size") : 0;
                // Real time since startup ignores Time.timeScale, so the blur still animates if
                // game time is paused.
                float startTime = Time.realtimeSinceStartup;
                while (startTime + length > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size", Mathf.Lerp(startBlurSize, targetBlurSize, (Time.realtimeSinceStartup - startTime) / length));
                    yield return null;
                }
                // The loop can end between frames short of the target, so the exact end value is
                // set after it.
                blurMat.SetFloat("_Size", targetBlurSize);
            }
        }

        void ShowForm()
        {
            // Slider changes call ShowForm again on every update; the flag makes those calls do
            // nothing.
            if (!_isVisisble)
            {
                _isVisisble = true;
                blurImage.raycastTarget = true;
                blurImage.transform.SetChildActivity(true);
            }
        }

        /// <summary>
        /// Also clears _isVisisble, so the next ShowForm turns the children and raycasting back on.
        /// </summary>
        void HideForm()
        {
            _isVisisble = false;
            blurImage.raycastTarget = false;
            blurImage.transform.SetChildActivity(false);
        }

        /// <summary>
        /// Обрабатывает нажатие на кнопку нназад
        /// </summary>
        public void OnBackButton()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            // Stops any pending UpdateUI and the show blur, so neither can reopen the form while
            // it closes.
            StopAllCoroutines();
            // Empties the shared sprite cache; a window started later builds a new dictionary in
            // its Start.
            AsyncRequest<Sprite>.LoadedCash.Clear();
            StartCoroutine(HideSlowly("OnBack"));
        }

        /// <summary>
        /// Обрабатывает нажатия на кнопки улучшения комбо
        /// </summary>
        public void OnUpgradeButton()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            StopAllCoroutines();
            // Goes to the link at once, with no blur fade-out, unlike OnBackButton.
            TransactionState.ConfigFactory(_headerText.text, 100);
            transform.parent.GetComponent<Linker>().ActivateLink("OnUpgrade", false);
        }

        /// <summary>
        /// Отложенное изменение состояния интерфейса
        /// </summary>
        /// <param name="link">Зачение изменения состояния объекта</param>
        IEnumerator ActivateLinkDelayed(string link)
        {
            // Waits ButtonDelay, on scaled game time, before activating the named link on the
            // parent Linker.
            yield return new WaitForSeconds(ButtonDelay);
            transform.parent.GetComponent<Linker>().ActivateLink(link, false);
        }

        public void OnSliderChanged()
        {
            AudioManager.Play(AudioManager.SoundType.Slide);
            // Any later fade driven by _iconFadeLength now lasts 0.3 s instead of happening
            // instantly.
            _iconFadeLength = IconFadeLengthDefault;
            // Cancels an earlier UpdateUI so a fast slide cannot apply old icons over newer ones; the
            // blur and a closing go on.
            StopCoroutine("UpdateUI");
            StartCoroutine("UpdateUI", (int)_abilitySlider.value);
        }

        Fighter GetFighter()
        {
            return MainState.Fighter;
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;

            // The Y total is cast to int before the integer division: 120 gives 2, so the slider
            // moves up; -49 gives 0, so nothing happens.
            int swipe = (int)_swipeDir.y / MinSwipe;

            if (swipe != 0)
            {
                // Moves exactly one step however long the swipe was; the slider keeps the value
                // within its range.
                _abilitySlider.value += Mathf.Sign(swipe);
            }
            // Cleared so the next drag starts counting from zero.
            _swipeDir = Vector2.zero;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Sums the movement of every drag event so OnEndDrag can judge the whole gesture.
            _swipeDir += eventData.delta;
        }

        /// <summary>
        /// A resource load keyed by Path whose result is kept only in the static LoadedCash. Start
        /// performs the load, GetRusult reads it back, and the caller's Apply delegate is run by
        /// UpdateUI once every load has finished.
        /// </summary>
        private class AsyncRequest<T> : YieldInstruction
            where T : Object
        {
            /// <summary>
            /// One dictionary per closed type T, shared by every request of that type; ComboState
            /// assigns and clears it for Sprite.
            /// </summary>
            public static Dictionary<string, T> LoadedCash;
            public System.Action<AsyncRequest<T>> Apply;
            public string Path;
            public ResourceRequest Request;

            public AsyncRequest()
            {

            }

            /// <summary>
            /// Returns null when Path is not in the cache, which is the case for a load that found
            /// no asset.
            /// </summary>
            public T GetRusult()
            {
                T result;
                if (LoadedCash.TryGetValue(Path, out result))
                {
                    return result;
                }
                return null;
            }

            /// <summary>
            /// Skips the load when Path is already cached, so switching back to an earlier combo
            /// needs no new load.
            /// </summary>
            public IEnumerator Start()
            {
                if (!LoadedCash.ContainsKey(Path))
                {
                    Request = Resources.LoadAsync<T>(Path);
                    yield return Request;
                    // Only a found asset is cached, so a missing path is requested again, and
                    // logged again, on every update that needs it.
                    if (Request.asset != null)
                    {
                        LoadedCash[Path] = Request.asset as T;
                    }
                    else
                    {
                        Debug.LogWarning("Can't load " + typeof(T).Name + " from " + Path);
                    }
                }
            }
        }
    }
}
