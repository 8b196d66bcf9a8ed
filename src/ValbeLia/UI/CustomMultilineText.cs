/*
 * Splits a string into visual lines as this object's own Text would wrap them inside its rect.
 * Each line goes into its own child Text, cloned from LineEtalon as needed. The last piece goes to
 * LastLineWithButton when that is set. Children are matched to lines by index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class CustomMultilineText : MonoBehaviour
    {
        private Text _text;
        public Text LineEtalon;
        public RectTransform LastLineWithButton;

        public string text
        {
            get => _text.text;
            set => SetText(value);
        }

        private void Awake()
        {
            // The template stays hidden; only its clones made in SetText are shown.
            if (LineEtalon)
                LineEtalon.gameObject.SetActive(false);
        }

        private void Start()
        {
            
        }

        public void SetText(string newText)
        {
            // Все очищаем
            newText = newText ?? String.Empty;

            // Устанавливаем текст
            if(!_text)
                _text = GetComponent<Text>();
            _text.text = newText;

            // Пересчитываем количество линий
            var generator = new TextGenerator(newText.Length);
            // Layout uses this rect's size, so line breaks follow the same width as the
            // component's own Text.
            generator.Populate(newText, _text.GetGenerationSettings((transform as RectTransform).rect.size));
            int linesCount = generator.lineCount;
            
            // Очищаем все лишние линии
            int childNum = transform.childCount;
            // The child count is kept at linesCount + 1; for example, 5 children and 3 lines leave
            // 1 spare.
            int spareLines = childNum - 1 - linesCount;
            if (spareLines > 0)
            {
                // Удаляем линии
                for (int i = spareLines; i > 0; i--)
                {
                    // DestroyImmediate updates childCount and the GetChild indexes at once, which
                    // the filling loop below relies on.
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }
            else if (spareLines < 0)
            {
                // Создаем новые линии
                for (int i = 0; i > spareLines; i--)
                {
                    var line = Instantiate(LineEtalon, transform);
                    line.gameObject.SetActive(true);
                }

                if (LastLineWithButton != null)
                {
                    // Reparenting moves it to the last sibling index, after the new clones.
                    LastLineWithButton.SetParent(transform.parent);
                    LastLineWithButton.SetParent(transform);
                }
            }

            // Заполняем линии
            int caughtChars = 0;
            int subStrLength = 0;
            for (int lineNum = 1; lineNum < linesCount; lineNum++)
            {
                caughtChars += subStrLength;
                // Child k gets generator line k-1: with lines starting at 0, 10 and 22, child 1
                // gets chars 0–9 and child 2 gets chars 10–21.
                subStrLength = generator.lines[lineNum].startCharIdx - caughtChars;
                var lineText = transform.GetChild(lineNum).GetComponent<Text>();
                if(lineText)
                    lineText.text = newText.Substring(caughtChars, subStrLength);
            }

            // caughtChars is now the start of the final line (22 in the example), and the rest of
            // the string is that line.
            caughtChars += subStrLength;
            if (LastLineWithButton != null)
            {
                LastLineWithButton.SetParent(null);
                LastLineWithButton.SetParent(transform);
                LastLineWithButton.GetComponentInChildren<Text>().text = newText.Substring(caughtChars);
            }
            else
            {
                // Выводим последнюю оставшуюся часть текста
                var lineText = transform.GetChild(linesCount).GetComponent<Text>();
                lineText.text = newText.Substring(caughtChars);
            }
        }
    }
}
