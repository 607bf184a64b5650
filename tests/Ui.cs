using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using app;
using BELMEZA.NorriLor.Engine;

namespace Tests
{
    /// <summary>
    /// Drives the screens as a user would: the main window on the engine, its controls by name,
    /// and dialogs answered by a timer while they run modal.
    /// </summary>
    public static class Ui
    {
        public const string Account = "mom@example.com", Password = "baby123";

        /// <summary>
        /// The main window, shown, with nobody signed in.
        /// </summary>
        public static FormMain StartSignedOut()
        {
            Engine engine = TestEngine.Init();
            if (engine.IsAuth())
                engine.LoginOut();
            FormMain form = new FormMain();
            form.Show();
            return form;
        }

        public static FormMain StartSignedIn(string account = Account, string password = Password)
        {
            FormMain form = StartSignedOut();
            form.LoginPanel.mAccount = account;
            form.LoginPanel.mPassword = password;
            Click(form.LoginPanel, "btn_login");
            TestEngine.WaitFor(() => form.MainPanel != null && Engine.Instance.User.BabyList != null && !Loading(form));
            return form;
        }

        private static bool Loading(FormMain form)
        {
            return Field<bool>(form.MainPanel, "_firstShow");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Calls a private handler of the program, as its event would.
        /// </summary>
        public static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
                type = type.BaseType;
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(target, args);
        }

        /// <summary>
        /// While it lives, a timer hands each open form of type T to answer once, and closes
        /// message boxes, keeping their texts.
        /// </summary>
        public sealed class Dialogs : IDisposable
        {
            private readonly Timer _timer = new Timer { Interval = 100 };
            private readonly HashSet<Form> _seen = new HashSet<Form>();
            public readonly List<string> Messages = new List<string>();

            public Dialogs(Action<Form> answer = null)
            {
                _timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            Messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                            form.Close();
                        }
                        else if (answer != null && form.Modal && _seen.Add(form))
                        {
                            answer(form);
                        }
                    }
                };
                _timer.Start();
            }

            public void Dispose()
            {
                _timer.Dispose();
            }
        }
    }
}
