using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SharePoint.Administration;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MOSSControls.Tests
{
    /// <summary>
    /// Runs a test body on its own STA thread, with the modal boxes and dialogs it opens answered.
    /// </summary>
    static class Ui
    {
        public static void Sta(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs action while a timer answers every form that opens other than the given ones:
        /// answer(form) may fill it, and returns the result to close it with. Returns the forms
        /// seen, by type name.
        /// </summary>
        public static List<string> Answering(Func<Form, DialogResult> answer, Action action, params Form[] keep)
        {
            List<Form> seen = new List<Form>(keep);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (seen.Contains(open))
                        continue;
                    seen.Add(open);
                    open.DialogResult = answer(open);
                    if (!open.Modal) open.Close();
                    break;
                }
            };
            timer.Start();
            try { action(); Application.DoEvents(); }
            finally { timer.Dispose(); }
            return seen.Skip(keep.Length).Select(f => f.GetType().Name).ToList();
        }

        /// <summary>
        /// An answer for Answering that types path into Mono's open or save file dialog and presses
        /// its Open or Save button; other forms are cancelled.
        /// </summary>
        public static Func<Form, DialogResult> FileName(string path, Func<Form, DialogResult> other = null)
        {
            return form =>
            {
                Control[] controls = form.Controls.Cast<Control>().ToArray();
                Control label = controls.FirstOrDefault(c => c is Label && c.Text == "File name:");
                if (label == null)
                    return other == null ? DialogResult.Cancel : other(form);
                controls.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
                controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                return form.DialogResult;
            };
        }

        public static object Call(object target, string method, params object[] args)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                if (m.Name == method && m.GetParameters().Length == args.Length)
                    try { return m.Invoke(target, args); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            throw new MissingMethodException(method);
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Writes a farm file and makes it the stand-in's farm.</summary>
        public static void LoadFarm(string xml)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            SPFarm.Load(path);
        }
    }
}
