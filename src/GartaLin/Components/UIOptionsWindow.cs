/*
 * Settings window with one row per option from OptionsManager. The rows are built once, on the
 * first Show, by reusing the list's first child as a template. Options marked IsDelay hold the
 * chosen value in latestValue until Apply writes it and calls PostApply; other options are set as
 * soon as they change. Close saves the options and, if the window was opened in game, pops the
 * input context that ShowInGame pushed.
 */
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Окно настроек: строка на каждую настройку OptionsManager. Настройки экрана
    /// применяются кнопкой Apply, остальные сразу; закрытие сохраняет.
    /// </summary>
    public class UIOptionsWindow : BaseWindow
    {
        public static UIOptionsWindow instance;

        // Строки настроек; первая - образец: "name" и "value" (Text), "prev" и "next" (Button)
        public Transform listTransform;

        /// <summary>
        /// Each binding matches the row with the same index in rows.
        /// </summary>
        private OptionBinding[] bindings;
        private Transform[] rows;
        /// <summary>
        /// Set only by ShowInGame, so Close pops the input context only when ShowInGame pushed it.
        /// </summary>
        private bool inGame;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            // The rows are made only once; bindings is not read again on later opens.
            if (rows == null)
            {
                CreateRows();
            }
            for (int i = 0; i < bindings.Length; i++)
            {
                // Reopening discards any delayed value that was never applied, so each row shows
                // the option's real current value.
                bindings[i].latestValue = null;
                UpdateRow(i);
            }
        }

        public void ShowInGame()
        {
            inGame = true;
            uFrameKernel.Container.Resolve<InputService>().Push("options");
            Show();
        }

        private void CreateRows()
        {
            bindings = OptionsManager.GetPossibleOptions();
            rows = new Transform[bindings.Length];
            var template = listTransform.GetChild(0);
            for (int i = 0; i < bindings.Length; i++)
            {
                // A copy for the lambdas, so each button captures its own row index rather than
                // the loop's final value.
                var idx = i;
                // Row 0 is the template itself, and the other rows are copies parented to the same
                // list.
                rows[i] = i == 0 ? template : Instantiate(template.gameObject, listTransform).transform;
                rows[i].name = bindings[i].attribute.GetName();
                rows[i].FindChild("name").GetComponent<Text>().text = TR._(bindings[i].attribute.GetName());
                rows[i].FindChild("prev").GetComponent<Button>().onClick.AddListener(() => Change(idx, -1));
                rows[i].FindChild("next").GetComponent<Button>().onClick.AddListener(() => Change(idx, 1));
            }
        }

        private string GetValue(int idx)
        {
            // A pending delayed value wins over the stored value.
            return bindings[idx].latestValue as string ?? bindings[idx].GetCurrentValue();
        }

        private void UpdateRow(int idx)
        {
            rows[idx].FindChild("value").GetComponent<Text>().text = TR._(GetValue(idx));
        }

        public void Change(int idx, int step)
        {
            SoundManager.GetInstance().PlaySound("assign");
            var values = bindings[idx].attribute.GetPossibleValues();
            if (values.Length == 0)
            {
                return;
            }
            // If the current value is not in the list, IndexOf gives -1. The next button then
            // gives index 0, and the previous button clamps -2 to 0.
            var current = System.Array.IndexOf(values, GetValue(idx));
            // The clamp stops at the ends with no wrap: with 3 values and the current value at
            // index 2, the next button stays at index 2.
            var value = values[Mathf.Clamp(current + step, 0, values.Length - 1)];
            if (bindings[idx].IsDelay())
            {
                bindings[idx].latestValue = value;
            }
            else
            {
                bindings[idx].SetValue(value);
            }
            UpdateRow(idx);
        }

        public void Apply()
        {
            SoundManager.GetInstance().PlaySound("assign");
            for (int i = 0; i < bindings.Length; i++)
            {
                if (bindings[i].latestValue != null)
                {
                    // Only rows with a pending value are written and post-applied, and the pending
                    // value is then cleared so the next Apply skips them.
                    bindings[i].SetValue((string)bindings[i].latestValue);
                    bindings[i].PostApply();
                    bindings[i].latestValue = null;
                }
                UpdateRow(i);
            }
            OptionsManager.SaveOptions();
        }

        public void Close()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // Immediate changes are saved on close even if Apply was never pressed.
            OptionsManager.SaveOptions();
            Hide();
            if (inGame)
            {
                inGame = false;
                uFrameKernel.Container.Resolve<InputService>().Pop();
            }
        }
    }
}
