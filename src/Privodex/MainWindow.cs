/*
 * Shows the drug list from the database beside a page of interaction text, and rebuilds that page
 * whenever the selection changes. With one drug selected, the page lists all of its interactions
 * from Interacciones; with several, it lists each pair that interacts. The update button runs the
 * updater dialog, then reloads settings, interactions and the drug list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Privodex.Controls;

namespace Privodex
{
    public class MainWindow : Form
    {
        Updater updater;

        public ListBox           lstDrugs      = new ListBox();
        public RichTextBoxNoCopy page          = new RichTextBoxNoCopy();
        public Button            btnActualizar = new Button();

        public MainWindow(Updater updater)
        {
            this.updater = updater;

            Text       = "Interacciones";
            ClientSize = new Size(800, 600);

            lstDrugs.Dock          = DockStyle.Left;
            lstDrugs.Width         = 220;
            lstDrugs.SelectionMode = SelectionMode.MultiExtended;
            lstDrugs.SelectedIndexChanged += new EventHandler(Drugs_SelectedIndexChanged);
            btnActualizar.Text = "Actualizar";
            btnActualizar.Dock = DockStyle.Top;
            btnActualizar.Click += new EventHandler(Actualizar_Click);
            page.Dock      = DockStyle.Fill;
            page.BackColor = Color.White;
            Controls.AddRange(new Control[] { page, lstDrugs, btnActualizar });

            loadDrugs();
        }

        void loadDrugs(){
            lstDrugs.Items.Clear();
            // Convert.ToInt32 accepts whatever numeric type the ODBC driver returns for Id; a null
            // Nombre becomes a null name through the as cast.
            foreach(DataRow row in DB.query("SELECT Id, Nombre FROM MainIndexDRUGS ORDER BY Nombre").Rows){
                ItemDrug drug = new ItemDrug();
                drug.id   = Convert.ToInt32(row["Id"]);
                drug.name = row["Nombre"] as string;
                lstDrugs.Items.Add(drug);
            }
        }

        private void Drugs_SelectedIndexChanged(object sender, EventArgs e){
            List<ItemDrug> drugs = new List<ItemDrug>();
            foreach(ItemDrug drug in lstDrugs.SelectedItems) drugs.Add(drug);
            // An empty selection leaves the previous page text in place.
            if(drugs.Count == 0) return;

            RTF rtf = new RTF();
            rtf.HTML_Begin();
            rtf.HTML_Write("<div>");

            int found = 0;
            if(drugs.Count == 1){
                rtf.HTML_WriteH2(drugs[0].decoratedName());
                foreach(Interacciones.InteraccionInstance ii in Interacciones.getInteraction(drugs[0].id)){
                    ii.write(rtf);
                    found++;
                }
            }else{
                // Every ordered pair is tried, including a drug with itself, so two drugs mean
                // four lookups, and a pair found in both orders appears twice, once under each
                // drug's heading.
                foreach(ItemDrug d1 in drugs){
                    foreach(ItemDrug d2 in drugs){
                        Interacciones.InteraccionInstance ii = Interacciones.getInteraction(d1, d2);
                        if(ii == null) continue;
                        rtf.HTML_WriteH2(d1.decoratedName());
                        ii.write(rtf);
                        found++;
                    }
                }
            }
            if(found == 0) rtf.HTML_WriteP("No se han encontrado interacciones.");

            rtf.HTML_End();
            page.Text = rtf.rtf;
        }

        private void Actualizar_Click(object sender, EventArgs e){
            // ShowDialog blocks until the dialog closes, whether or not the update finished, so
            // the reloads below always run afterwards.
            new UpdaterWindow(updater, Updater.Operation.UPDATE).ShowDialog(this);
            updater.LoadLocalSettingsFile();
            Interacciones.Init();
            loadDrugs();
        }
    }
}
