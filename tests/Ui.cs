/*
 * Helps tests drive Windows Forms code: it switches the program's current language, reads, writes
 * and calls members by reflection, clicks buttons, pumps messages until a condition holds, and
 * closes message boxes while an action runs. The timer in AnsweringMessageBoxes ticks only while
 * this thread pumps messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NORVORA;

namespace Tests
{
    /// <summary>Drives VALRITO-IR's forms as a user would, without ever waiting on a modal dialog.</summary>
    static class Ui
    {
        /// <summary>
        /// Adding Static lets these helpers reach static members too; a misspelled name gives null
        /// and the next call throws.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static void Language(string id)
        {
            // Reloads the language list before getLangById searches it.
            Program.lingue = xmlParser.getLingue();
            Program.linguaCorr = Program.getLangById(id);
        }

        public static T Get<T>(object form, string field) => (T)form.GetType().GetField(field, Any).GetValue(form);

        public static void Set(object form, string field, object value) => form.GetType().GetField(field, Any).SetValue(form, value);

        public static object Call(object target, string method, params object[] args) =>
            (target as Type ?? target.GetType()).GetMethod(method, Any).Invoke(target is Type ? null : target, args);

        public static void Click(Form form, string button) => Get<Button>(form, button).PerformClick();

        /// <summary>Runs the message loop until the condition holds or the seconds pass.</summary>
        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // A condition already true returns true without pumping.
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Runs the action; each message box it opens is closed at once, and their captions are returned.</summary>
        public static List<string> AnsweringMessageBoxes(Action action)
        {
            var captions = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList copies first, because Close changes OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    captions.Add(box.Text);
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // The timer is stopped even when the action throws.
                timer.Stop();
            }
            return captions;
        }
    }
}
