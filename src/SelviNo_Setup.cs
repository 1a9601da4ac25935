/*
 * Helper objects for the installer form, each holding the values a callback needs and passing them
 * to an InstallerForm method when used as a paint handler, background-work handler or
 * parameterless delegate. UpdateDownloader runs the update package download on a worker and hands
 * its outcome back through the work result, while the setter classes forward one flag or one set
 * of status values to the form. FolderPicker and VersionPicker ask the user for a GMS folder, by
 * browsing or by choosing among detected CorelDRAW installs, and leave the answer in resultado. A
 * static name-to-number table and a three-level dialog tone are declared alongside.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections.Generic;

#pragma warning disable 0169, 0219, 0618, 0649, 0693, 1591

public partial class InstallerForm : Form
{
    private sealed class PanelPainter
    {
        public Panel panel;

        public void PaintRoundedBorder(object s, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The rectangle is one pixel smaller than the panel so the one-pixel border stroke on
            // the right and bottom edges stays inside the client area; corners use a radius of 12.
            using (GraphicsPath path = InstallerForm.RoundedRect(new Rectangle(0, 0, panel.Width - 1, panel.Height - 1), 12))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(11, 13, 16)))
                {
                    using (Pen pen = new Pen(InstallerForm.PanelBorder, 1f))
                    {
                        // Filling before drawing keeps the fill from covering the border line.
                        e.Graphics.FillPath(brush, path);
                        e.Graphics.DrawPath(pen, path);
                    }
                }
            }
        }
    }

    private sealed class UpdateDownloader
    {
        public InstallerForm Owner;
        public LauncherUpdateInfo info;

        public void DoDownloadWork(object s, DoWorkEventArgs e)
        {
            // Runs on the BackgroundWorker thread; whatever is stored in e.Result reaches the
            // RunWorkerCompleted handler as its Result.
            e.Result = Owner.DownloadUpdatePackage(info);
        }
    }

    private sealed class UpdateEnabledSetter
    {
        public InstallerForm Owner;
        public bool enabled;

        /// <summary>
        /// The flag is captured in a field so this call can be handed around as a parameterless
        /// delegate.
        /// </summary>
        public void ApplyEnabled()
        {
            Owner.SetUpdateEnabled(enabled);
        }
    }

    private sealed class ApplyVisibleSetter
    {
        public InstallerForm Owner;
        public bool visible;

        public void ApplyVisible()
        {
            Owner.SetApplyVisible(visible);
        }
    }

    private sealed class StatusUpdater
    {
        public InstallerForm Owner;
        public string headline;
        public string detail;
        public int Percent;
        public string meta;

        public void ApplyStatus()
        {
            Owner.SetStatus(headline, detail, Percent, meta);
        }
    }

    private sealed class FolderPicker
    {
        /// <summary>
        /// Set only when the user confirms with OK; a cancelled dialog leaves it unchanged.
        /// </summary>
        public string resultado;

        public void BrowseFolder()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Pasta GMS nao detectada automaticamente. Selecione a pasta GMS do seu CorelDRAW.";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    resultado = dialog.SelectedPath;
                }
            }
        }
    }

    private sealed class VersionPicker
    {
        public string resultado;
        public InstallerForm Owner;
        public List<CorelInstallOption> candidatos;

        public void ShowVersionDialog()
        {
            // The form is kept in a holder so the button handler can close it and the finally
            // block can dispose it even if building the controls throws.
            DialogHolder holder = new DialogHolder();
            holder.Dialog = new Form();
            try
            {
                ComboHandler handler = new ComboHandler();
                handler.Holder = holder;
                handler.Picker = this;
                holder.Dialog.Text = "SelviNo - Selecionar versao";
                holder.Dialog.Size = new Size(500, 155);
                holder.Dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                holder.Dialog.StartPosition = FormStartPosition.CenterParent;
                holder.Dialog.MaximizeBox = false;
                holder.Dialog.MinimizeBox = false;
                holder.Dialog.BackColor = Color.FromArgb(15, 20, 26);
                holder.Dialog.ForeColor = Color.White;

                Label label = new Label
                {
                    Text = "Selecione a versao do CorelDRAW e clique em Carregar:",
                    ForeColor = Color.White,
                    Font = new Font("Segoe UI", 9f),
                    Location = new Point(12, 14),
                    AutoSize = true
                };

                handler.combo = new ComboBox
                {
                    Location = new Point(12, 36),
                    Width = 460,
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Font = new Font("Segoe UI", 9f)
                };
                // With no DisplayMember set, each option is listed by its ToString text.
                foreach (CorelInstallOption option in candidatos)
                    handler.combo.Items.Add(option);
                // Needs at least one candidate; with an empty list, selecting index 0 throws.
                handler.combo.SelectedIndex = 0;

                Button loadButton = new Button
                {
                    Text = "Carregar",
                    Location = new Point(388, 72),
                    Size = new Size(84, 30),
                    BackColor = InstallerForm.Green,
                    ForeColor = Color.Black,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("Segoe UI", 9f, FontStyle.Bold)
                };
                loadButton.FlatAppearance.BorderSize = 0;
                loadButton.Click += new EventHandler(handler.OnLoadClicked);

                holder.Dialog.Controls.AddRange(new Control[] { label, handler.combo, loadButton });
                // Blocks until the dialog closes; passing Owner lets CenterParent position it over
                // the installer window.
                holder.Dialog.ShowDialog(Owner);
            }
            finally
            {
                if (holder.Dialog != null)
                    holder.Dialog.Dispose();
            }
        }

        internal sealed class DialogHolder
        {
            public Form Dialog;
        }

        internal sealed class ComboHandler
        {
            public DialogHolder Holder;
            public VersionPicker Picker;
            public ComboBox combo;

            public void OnLoadClicked(object s, EventArgs e)
            {
                // With DropDownList the selection can only be one of the added options, but the
                // null check still covers no selection.
                CorelInstallOption option = combo.SelectedItem as CorelInstallOption;
                Picker.resultado = option != null ? option.GmsPath : null;
                // resultado is written before Close so it is ready when ShowDialog returns;
                // closing by the title bar button skips this and leaves resultado unchanged.
                Holder.Dialog.Close();
            }
        }
    }
}

internal class ConfigCache
{
    /// <summary>
    /// Has no initializer, so it is null until some code assigns it.
    /// </summary>
    internal static Dictionary<string, int> Entries;
}

public enum DialogTone
{
    Info = 0,
    Warning = 1,
    Error = 2,
}
