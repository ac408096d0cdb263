/*
 * Stores interactions between pairs of drugs and turns them into objects that write into an RTF
 * document. Init loads every interaction row into a nested dictionary, keyed first by the first
 * drug's id and then by the second drug's id. The ItemDrug overload of getInteraction answers from
 * that dictionary. The int overload queries the database on each call instead. Descriptions are
 * loaded lazily by InteraccionInfo unless a query has already filled them in.
 */
using System;
using System.Collections.Generic;
namespace Privodex {

    public class Interacciones {

        /// <summary>
        /// Binds one interaction record to the two drug items it was looked up for; d2 is the drug
        /// named in the written heading.
        /// </summary>
        public class InteraccionInstance { 
        
            public ItemDrug    d1;
            public ItemDrug    d2;
            public InteraccionInfo info;

            public InteraccionInstance(ItemDrug d1, ItemDrug d2, InteraccionInfo info){
                this.d1   = d1;
                this.d2   = d2;
                this.info = info;
            }


            /// <summary>
            /// Writes an optional H3 heading with the second drug's decorated name, then the
            /// description as a paragraph. For an info built by Init, the first write reads the
            /// description from the database.
            /// </summary>
            public void write(RTF rtf, bool writeD2Name){
                if(writeD2Name) {
                    rtf.HTML_WriteH3(d2.decoratedName());
                }

                rtf.HTML_WriteP(info.getDescription());    
                 
            }

            public void write(RTF rtf){        
                this.write(rtf, true);
            }
        }

        public class InteraccionInfo {
            private int  idDroga1 = 0;
            private int  idDroga2 = 0;
            private int  idDescripcion = 0;
            public string description = null;
            private char clasificacion = '-';

            public InteraccionInfo(int idDroga1, int idDroga2, int idDescripcion, char clasificacion){
                
                this.idDescripcion = idDescripcion;
                this.idDroga1      = idDroga1;
                this.idDroga2      = idDroga2;
                this.clasificacion = clasificacion; 
            }

            /// <summary>
            /// Returns the cached text when it is present. If the database returns null, nothing is
            /// cached, and every later call queries again.
            /// </summary>
            public string getDescription(){
                if(this.description != null) return this.description;

                this.description = DB.getInteractionDescription(this.idDescripcion);

                return this.description;

            }
        
        }


        /// <summary>
        /// Maps the first drug id to a dictionary from the second drug id to its interaction. It
        /// stays null until Init runs, so the ItemDrug lookup needs Init first.
        /// </summary>
        static Dictionary<int, Dictionary<int, InteraccionInfo>> mapDrugMapDrugInteraction;
        public static void Init(){
            
            mapDrugMapDrugInteraction = new Dictionary<int, Dictionary<int, InteraccionInfo>>();

            System.Data.DataSet ds = DB.getInteractionsTable("");
            
            foreach(System.Data.DataRow row in ds.Tables[0].Rows){
                
                int  idDroga1 = Convert.ToInt32(row["idDroga1"]);
                int  idDroga2 = Convert.ToInt32(row["idDroga2"]);
                int  idDescripcion = Convert.ToInt32(row["idDescripcion"]);
                char clasificacion = Convert.ToChar(row["clasificacion"]);
                

                InteraccionInfo info = new InteraccionInfo(idDroga1, idDroga2, idDescripcion, clasificacion);
                Dictionary<int, InteraccionInfo> dict = null;

                if(!mapDrugMapDrugInteraction.ContainsKey(idDroga1)){
                    dict = new Dictionary<int, InteraccionInfo>();
                    mapDrugMapDrugInteraction.Add(idDroga1, dict);
                }else{
                    dict = mapDrugMapDrugInteraction[idDroga1];
                }


                // Dictionary.Add throws on a repeated (idDroga1, idDroga2) pair, which stops the
                // load. Each entry is stored only in the row's order.
                dict.Add(idDroga2, info);
            }
        
        }


        /// <summary>
        /// Builds each result from a fresh query with its description already set, so write needs
        /// no further database read.
        /// </summary>
        public static List<InteraccionInstance> getInteraction(int d1Id){
            // The WHERE on MainIndexDRUGS.Id drops rows that the RIGHT JOIN padded with nulls, so
            // d1Id is always set. The LEFT JOIN keeps interactions that have no description row,
            // and Descripcion is then null.
            string sql = @"
            SELECT MainIndexDRUGS.Id as d1Id, MainIndexDRUGS_1.Id as d2Id, MainIndexDRUGS.Nombre as d1Nombre, MainIndexDRUGS_1.Nombre as d2Nombre, Interacciones.idDescripcion, Interacciones.Clasificacion, descInteracciones.Descripcion
                FROM ((MainIndexDRUGS RIGHT JOIN Interacciones ON MainIndexDRUGS.Id = Interacciones.idDroga1) INNER JOIN MainIndexDRUGS AS MainIndexDRUGS_1 ON Interacciones.idDroga2 = MainIndexDRUGS_1.Id) LEFT JOIN descInteracciones ON Interacciones.idDescripcion = descInteracciones.id WHERE  MainIndexDRUGS.Id = " + d1Id;

            System.Data.DataTable dataTable = DB.query(sql);

            List<InteraccionInstance> r = new List<InteraccionInstance>();
            foreach(System.Data.DataRow row in dataTable.Rows){
                ItemDrug d1 = new ItemDrug();
                d1.name = row["d1Nombre"] as string;
                d1.id   = (int)row["d1Id"];
                
                ItemDrug d2 = new ItemDrug();
                d2.name = row["d2Nombre"] as string;
                d2.id    = (int)row["d2Id"];

                // A null or empty classification becomes a space; otherwise only the first
                // character is kept, so "AB" gives 'A'.
                string val = row["Clasificacion"] as string;
                char clasificacion = ' ';
                if( !string.IsNullOrEmpty(val)) clasificacion = val[0];

                InteraccionInfo info = new InteraccionInfo(d1.id, d2.id, (int)row["idDescripcion"], clasificacion);
                info.description = row["Descripcion"] as string;
                if(Settings.isDatabaseEncrypted) info.description = RC4.RC4Decrypt(info.description);

                r.Add(new InteraccionInstance(d1, d2, info));
            }

            return r;
        }


        /// <summary>
        /// Returns null when the pair is not stored in this order. Swapping d1 and d2 can change
        /// the result.
        /// </summary>
        public static InteraccionInstance getInteraction(ItemDrug d1, ItemDrug d2){
            
            if(mapDrugMapDrugInteraction.ContainsKey(d1.id)){
                Dictionary<int, InteraccionInfo> dict = mapDrugMapDrugInteraction[d1.id];
                if(dict.ContainsKey(d2.id)){
                    InteraccionInfo info = dict[d2.id]; 
                    return new InteraccionInstance(d1,d2,info);
                }
            }

            return null;
        }

    
    }
}
