/*
 * Declares the toolbar view model contract: a selected item and a date selection model, plus
 * events for selection changes and named commands.
 */
using System;
using NippoDataLib.SQLite.Core.Models;

namespace NippoDataLib.SQLite.Core.ViewModels
{
    public interface IToolBarControlViewModel
    {
        event EventHandler OnSelectedItemChanged;
        event CommandHandler OnCommand;

        string SelectedItem { get; set; }
        DateSelectModel DateSelectModel { get; set; }
    }

    public delegate void CommandHandler(string commandName);
}
