using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeGo.Tests
{
    /// <summary>
    /// Each test gets its own shown main window, made on the test's thread and closed after it.
    /// </summary>
    public abstract class WindowTest : IDisposable
    {
        protected const long centre = FreeGoGame.boardSize / 2;

        protected readonly FreeGoMain main;

        protected WindowTest()
        {
            main = new FreeGoMain();
            main.Show();
            Pump();
        }

        public void Dispose()
        {
            Answering(() => main.Close());
            main.Dispose();
        }

        protected void Press(string button) => Button(button).PerformClick();

        protected Button Button(string name) => (Button)main.Controls.Find(name, true).Single();

        protected string StatusText => main.Controls.Find("statusBar", true).Single().Text;

        protected FreeGoView ActiveView => (FreeGoView)main.ActiveMdiChild;

        /// <summary>Presses New game and returns the game of the view it opens.</summary>
        protected FreeGoDoc NewGame()
        {
            Press("btnNewGame");
            Pump();
            return ActiveView.GetDocument();
        }

        /// <summary>Releases a mouse button over the given board point of the view.</summary>
        protected static void Click(FreeGoView view, MouseButtons button, long x, long y)
        {
            var toScreen = typeof(FreeGoView).GetMethod("BoardToScreen", BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(FreePoint), typeof(bool) }, null);
            Click(view, button, (System.Drawing.Point)toScreen.Invoke(view, new object[] { new FreePoint(x, y), false }));
        }

        protected static void Click(FreeGoView view, MouseButtons button, System.Drawing.Point pixel)
        {
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(view, new object[] { new MouseEventArgs(button, 1, pixel.X, pixel.Y, 0) });
        }

        /// <summary>Handles the window messages until the condition holds; fails after ten seconds.</summary>
        protected static void Pump(Func<bool> until = null)
        {
            var end = DateTime.Now.AddSeconds(10);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (until != null && !until() && DateTime.Now < end);
            Assert.True(until == null || until(), "waited in vain");
        }

        /// <summary>
        /// Runs the action, then handles the window messages until the given number of message
        /// boxes has been shown; every box is closed at once, and their texts are returned. A
        /// ConnectionDialog that opens is answered by the given choice.
        /// </summary>
        protected static List<string> Answering(Action action, int boxes = 0, Action<ConnectionDialog> choose = null)
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form is ConnectionDialog dialog && choose != null)
                        choose(dialog);
                    else if (!(form is FreeGoMain || form is FreeGoView || form is ConnectionDialog))
                    {
                        texts.Add(BoxText(form));
                        form.Close();
                    }
            };
            timer.Start();
            try
            {
                action();
                Pump(() => texts.Count >= boxes);
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        private static string BoxText(Form box)
        {
            // The box's own type holds its text in a field of its own; the caption is its Text.
            return string.Join("", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box))
                .Where(t => t != null && t != box.Text));
        }
    }
}
