using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

// The tests share one store file and one display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MinoTia.Security.ResourceSecurityProperties.Tests
{
    /// <summary>
    /// The policy store of the stand-in, reset to the seed store before each test, and read back
    /// as "root|extension|role name|operation name" rows.
    /// </summary>
    public abstract class StoreTests
    {
        public const string Read = "a1000000-0000-4000-8000-000000000001";
        public const string Publish = "a1000000-0000-4000-8000-000000000004";

        protected static readonly string StorePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestStore.xml");

        protected StoreTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeedStore.xml"), StorePath, true);
        }

        protected static XElement Store()
        {
            return XElement.Load(StorePath);
        }

        protected static List<string> Grants()
        {
            XElement store = Store();
            Func<string, string, string> name = (element, id) => store.Descendants(element)
                .Where(e => string.Equals((string)e.Attribute("id"), id, StringComparison.OrdinalIgnoreCase))
                .Select(e => (string)e.Attribute("name")).FirstOrDefault() ?? id;
            return store.Elements("grant")
                .Select(g => g.Attribute("root").Value + "|" + g.Attribute("extension").Value + "|" + name("role", g.Attribute("role").Value) + "|" + name("operation", g.Attribute("operation").Value))
                .OrderBy(g => g, StringComparer.Ordinal).ToList();
        }

        protected static string RoleId(string name)
        {
            return Store().Elements("role").Where(r => (string)r.Attribute("name") == name).Select(r => (string)r.Attribute("id")).Single();
        }
    }

    /// <summary>
    /// Drives modal forms the way a user would: each step waits until a form that it matches is
    /// open, then acts on it. A WinForms timer on the test's thread runs the steps, also inside
    /// the nested loops of dialogs that a step opens.
    /// </summary>
    public class Ui
    {
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();

        public Ui On<T>(Action<T> act) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
            return this;
        }

        /// <summary>Answers a message box with the button whose text is answer.</summary>
        public Ui OnMessageBox(Action<Form> look, string answer)
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                look(f);
                f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
            }));
            return this;
        }

        /// <summary>
        /// Calls show, which opens the first form; a step that fails closes every open form and
        /// its exception is thrown from here.
        /// </summary>
        public void Run(Action show)
        {
            Timer timer = Arm();
            try
            {
                show();
            }
            finally
            {
                timer.Stop();
            }
            if (failure != null)
                throw new Exception("A step failed", failure);
            Assert.Empty(steps);
        }

        private Exception failure;

        /// <summary>
        /// A timer does not tick again while its own Tick runs, so each step that runs hands on to
        /// a new timer, which drives the dialogs that the step opens.
        /// </summary>
        private Timer Arm()
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form form = steps.Count == 0 ? null : Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && steps.Peek().Key(f));
                if (form == null)
                    return;
                timer.Stop();
                Timer next = Arm();
                try
                {
                    steps.Dequeue().Value(form);
                }
                catch (Exception e)
                {
                    failure = failure ?? e;
                    foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToList())
                        open.Close();
                }
                timer.Start();
                next.Stop();
            };
            timer.Start();
            return timer;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Click(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        /// <summary>Checks or unchecks the permission named name, as a click on its box does.</summary>
        public static void Check(Form form, string name, bool value)
        {
            CheckedListBox permissions = Get<CheckedListBox>(form, "lsvPermissions");
            for (int i = 0; i < permissions.Items.Count; i++)
            {
                if (((Controls.DefinitionBaseItem)permissions.Items[i]).Name == name)
                    permissions.SetItemChecked(i, value);
            }
        }

        /// <summary>Selects just the items of the list whose texts are given.</summary>
        public static void Select(Form form, string list, params string[] texts)
        {
            ListView view = Get<ListView>(form, list);
            view.SelectedItems.Clear();
            foreach (ListViewItem item in view.Items)
                item.Selected = texts.Contains(item.Text);
        }
    }
}
