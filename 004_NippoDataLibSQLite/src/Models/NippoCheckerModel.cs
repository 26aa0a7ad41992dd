/*
 * Runs each INippoChecker export found by the shared container in the executing assembly's folder
 * against one report model, collects the messages of the checkers that fail, and formats them as
 * text. Set NippoDataModel and IsTimeVisible before calling Check, because each checker is given
 * them just before it runs.
 */
using NippoDataLib.SQLite.Core.Views;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace NippoDataLib.SQLite.Models
{
    public class CheckMessage
    {
        public string Place { get; set; }
        public string Message { get; set; }
    }

    public class NippoCheckerModel
    {
        public List<CheckMessage> Messages { get; set; } = new List<CheckMessage>();

        public bool IsTimeVisible { get; internal set; }
        public NippoDataModel NippoDataModel { get; internal set; }

        public bool Check()
        {
            bool ret = true;
            // Cleared first, so messages from an earlier Check never carry over.
            this.Messages.Clear();
            foreach (var checker in
                SharedDIContainer.GetContainer(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, null).GetExports<INippoChecker>())
            {
                checker.Value.NippoDataModel = this.NippoDataModel;
                checker.Value.IsTimeVisible = this.IsTimeVisible;
                // A failure does not stop the loop: every checker still runs, and ret only turns
                // false.
                if (!checker.Value.Check())
                {
                    this.Messages.AddRange(checker.Value.Messages);
                    ret = false;
                }
            }
            return ret;
        }

        public string GetMessageText()
        {
            var ret = "";
            foreach (var msg in this.Messages)
            {
                // Each message becomes one line such as "[Place] Message" ending in "\n", so a
                // non-empty result ends with a newline.
                ret += "[" + msg.Place + "] " + msg.Message + "\n";
            }
            return ret;
        }
    }
}
