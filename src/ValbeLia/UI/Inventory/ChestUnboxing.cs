using System.Collections;
using static Inventory.Chests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace ValbeLia.UI.Inventory
{
    public class ChestUnboxing : BluredWindow, IEndDragHandler, IDragHandler
    {
        // Список сгенерированных ячеек встреч на коробке
        private List<UnboxCell> _unboxCells;

        [SerializeField]    private Image _chestImage;
        // Момент перед созданием, при конфигурировании, ячейки добавляются в одну из двух групп расстановки
        [SerializeField]    private RectTransform _firstLine;
        [SerializeField]    private RectTransform _secondLine;
        [SerializeField]    private Button _okButton;

        [Space(5)]
        // Эталоны для генерации ячеек встреч
        [SerializeField]    UnboxCell _coinEtalon;
        [SerializeField]    UnboxCell _cristallEtalon;
        [SerializeField]    UnboxPotionCell _potionEtalon;
        [SerializeField]    UnboxSphereCell _sphereEtalon;
        [SerializeField]    UnboxRuneCell _runeEtalon;
        
        // Спрайты для смены спрайтов коробки в соответствии с настройками при вызове
        public List<Sprite> ChestSprites;

        // Задержка между появлениями очередного элемента с коробки
        private static float ItemShowInterval = 0.35f;
        public static float UnboxDelay = 0.5f;

        public Action OnButtonOk;

        private void Awake()
        {
            // The blur starts hidden and only turns on through StartBlur.
            blurImage.gameObject.SetActive(false);
        }

        public void StartBlur()
        {
            blurImage.gameObject.SetActive(true);
            StartCoroutine(BlurAnimation(UnboxDelay, true));
        }

        /// <summary>
        /// The chest sprite is indexed by the numeric enum value, so ChestSprites must follow the
        /// ChestTypes order.
        /// </summary>
        public void Show(ChestTypes chestType, Reward reward, Action OnClose = null)
        {
            // Очищаем все ранее созданные ячейки
            Clear();

            AudioManager.Play(AudioManager.SoundType.OpenChest);

            // Подготовка к анимации, устанавливаем корректные аттрибуты коробке
            _chestImage.sprite = ChestSprites[(int)chestType];
            _unboxCells = PrepareUnboxCells(reward);

            OnButtonOk = OnClose;

            // Раскрываем форму
            ShowForm();
            
            // Запускаем анимацию появления ячеек
            _okButton.gameObject.SetActive(false);

            // The string forms are used because StopCoroutine by name only stops coroutines
            // started by name, so a repeated Show restarts the sequence.
            StopCoroutine("PlayAnimation");
            StartCoroutine("PlayAnimation");
        }

        // Очищаем все ячейки
        private void Clear()
        {
            // Если массив заранее созданных ячеек для отображения содержимого коробки не пустой, очищаем
            if (_unboxCells != null)
            {
                foreach (UnboxCell cell in _unboxCells)
                {
                    // The list is not cleared here, because Show replaces it right after.
                    Destroy(cell.gameObject);
                }
            }
        }

        // Генерируем ячейки для отображения
        private List<UnboxCell> PrepareUnboxCells(Reward reward)    
        {
            // The starting capacity is only a hint. The number of cells depends on the reward.
            List<UnboxCell> unboxCells = new List<UnboxCell>(8);

            // Создаем ячейку для монет
            if (reward.Gold > 0)
            {
                var coinCell = Instantiate(_coinEtalon);
                coinCell.Config(reward.Gold);
                unboxCells.Add(coinCell);
            }

            // Создаем ячейку для камней
            if (reward.Cristals > 0)
            {
                var cristalCell = Instantiate(_cristallEtalon);
                cristalCell.Config(reward.Cristals);
                unboxCells.Add(cristalCell);
            }

            // Создаем ячейку для зелий
            if(reward.PotionCounts != null && reward.PotionCounts.Count > 0)
            {
                for (int i = 0; i < reward.PotionCounts.Count; i++)
                {
                    // PotionTypes is indexed by the same position, so it must be at least as long
                    // as PotionCounts.
                    if (reward.PotionCounts[i] > 0 && reward.PotionTypes[i] != global::Inventory.Potions.PotionType.None)
                    {
                        var potionCell = Instantiate(_potionEtalon);
                        potionCell.Config(reward.PotionTypes[i], reward.PotionCounts[i]);
                        unboxCells.Add(potionCell);
                    }
                }
            }    
            
            // Создаем ячейку для сфер
            if (reward.SphereCounts != null && reward.SphereCounts.Count > 0)
            {
                for (int i = 0; i < reward.SphereCounts.Count; i++)
                {
                    // SphereTypes has the same length requirement as PotionTypes.
                    if (reward.SphereCounts[i] > 0 && reward.SphereTypes[i] != global::Inventory.Spheres.SphereType.None)
                    {
                        var sphereCell = Instantiate(_sphereEtalon);
                        sphereCell.Config(reward.SphereTypes[i], reward.SphereCounts[i]);
                        unboxCells.Add(sphereCell);
                    }
                }
            }    

            // Создаем ячейку для руны
            if (reward.RuneType != global::Inventory.Runes.RuneType.None)
            {
                var runeCell = Instantiate(_runeEtalon);
                runeCell.Config(reward.RuneType, reward.RuneClass);
                unboxCells.Add(runeCell);
            }

            // Распределяем по этажам
            int splitLine = Mathf.CeilToInt(unboxCells.Count / 2f);
            for (int i = 0; i < unboxCells.Count; i++)
            {
                if(i < splitLine)
                    unboxCells[i].transform.SetParent(_firstLine);
                else
                    unboxCells[i].transform.SetParent(_secondLine);

                // Resetting the scale undoes any scale change from re-parenting into the scaled UI
                // rows.
                unboxCells[i].transform.localScale = Vector3.one;
            }

            return unboxCells;
        }

        // Поочередно показываем ячейки, затем кнопку подтверждения
        IEnumerator PlayAnimation()
        {
            // The first cell appears with no delay, and each later one appears ItemShowInterval
            // after the one before; a reward with no cells shows the button alone.
            if (_unboxCells.Count > 0)
            {
                UnboxCell unboxCell = _unboxCells[0];
                unboxCell.StartCoroutine(unboxCell.Show());
            }

            for (int i = 1; i < _unboxCells.Count; i++)
            {
                yield return new WaitForSeconds(ItemShowInterval);
                UnboxCell unboxCell = _unboxCells[i];
                unboxCell.StartCoroutine(unboxCell.Show());
            }

            // The button waits one more interval after the last cell.
            yield return new WaitForSeconds(ItemShowInterval);

            _okButton.gameObject.SetActive(true);
        }

        public void ButtonOk() 
        {
            AudioManager.Play(AudioManager.SoundType.Click);

            // The callback and the blur fade both start at the same moment, in parallel.
            StartCoroutine(CloseDelayed());
            StartCoroutine(HideSlowly(() => { blurImage.gameObject.SetActive(false); }));
        }

        IEnumerator CloseDelayed()
        {
            // The callback runs before the form hides, and the hide is delayed by one frame.
            OnButtonOk.SafeInvoke();
            yield return null;
            HideForm();
        }

        /// <summary>
        /// These empty drag handlers catch drag events so they stop at this window.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData){}

        public void OnDrag(PointerEventData eventData){}
    }
}
