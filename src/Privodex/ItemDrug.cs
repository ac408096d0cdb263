/*
 * Holds one drug's id and name; ToString returns the name, which list boxes display.
 */
namespace Privodex
{
    public class ItemDrug
    {
        public int    id;
        public string name;

        public string decoratedName(){
            return this.name;
        }

        public override string ToString(){
            return this.decoratedName();
        }
    }
}
