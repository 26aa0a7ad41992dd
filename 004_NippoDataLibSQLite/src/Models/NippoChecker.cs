using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace NippoDataLib.SQLite.Models
{
    /// <summary>
    /// A check of a report before it is sent; NippoCheckerModel runs every export of it.
    /// </summary>
    public interface INippoChecker
    {
        NippoDataModel NippoDataModel { get; set; }
        bool IsTimeVisible { get; set; }
        List<CheckMessage> Messages { get; }

        bool Check();
    }

    /// <summary>
    /// The program's own check: a To address, and, when the hours are shown, hours on each output
    /// work but the rest item.
    /// </summary>
    [Export(typeof(INippoChecker))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NippoChecker : INippoChecker
    {
        public NippoDataModel NippoDataModel { get; set; }
        public bool IsTimeVisible { get; set; }
        public List<CheckMessage> Messages { get; } = new List<CheckMessage>();

        public bool Check()
        {
            Messages.Clear();
            if (string.IsNullOrEmpty(NippoDataModel.NippoData.ToAddr))
            {
                Messages.Add(new CheckMessage() { Place = "宛先", Message = "宛先が入力されていません。" });
            }

            if (IsTimeVisible)
            {
                foreach (var work in NippoDataModel.WorkData.Where(data => data.OutputFlag > 0 && data.IsRestItem == 0 && data.TimeBase == 0 && data.TimeOver == 0))
                {
                    Messages.Add(new CheckMessage() { Place = work.GetDBWorkData().GetWorkName(), Message = "作業時間が入力されていません。" });
                }
            }
            return Messages.Count == 0;
        }
    }
}
