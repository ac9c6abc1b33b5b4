// Stand-in for the provider-split dialog of the maker's separate SplitProvider2 program.
namespace SplitProvider2
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using APS.Objects.ParadoxTables;

    /// <summary>
    /// Lists the live dataset's providers, all checked. OK removes the unchecked ones from the
    /// provider table; Cancel, or closing the window, changes nothing.
    /// </summary>
    public class Form1 : Form
    {
        private readonly CheckedListBox providerList =
            new CheckedListBox
            {
                Dock = DockStyle.Fill,
                CheckOnClick = true
            };

        private readonly List<ProviderData> providers;

        public Form1()
        {
            Text = "Split providers: keep the checked ones";

            using (new DatabaseConnection())
            {
                using (var provTable = new ProviderTable())
                {
                    providers = provTable.ReadAll();
                }
            }

            foreach (ProviderData provider in providers)
            {
                providerList.Items.Add(provider.Index + "  " + provider.Name, true);
            }

            var okButton = new Button
                           {
                               Text = "OK",
                               DialogResult = DialogResult.OK,
                               Dock = DockStyle.Bottom
                           };
            var cancelButton = new Button
                               {
                                   Text = "Cancel",
                                   DialogResult = DialogResult.Cancel,
                                   Dock = DockStyle.Bottom
                               };
            okButton.Click += (sender, e) => RemoveUncheckedProviders();

            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.Add(providerList);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
        }

        private void RemoveUncheckedProviders()
        {
            var removed = new HashSet<int>(Enumerable.Range(0, providers.Count)
                                                     .Where(i => !providerList.GetItemChecked(i))
                                                     .Select(i => providers[i].Index));

            using (new DatabaseConnection())
            {
                using (var provTable = new ProviderTable())
                {
                    provTable.RemoveRows(provider => removed.Contains(provider.Index));
                }
            }
        }
    }
}
