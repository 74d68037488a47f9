/*
 * Holds one contact's details as public string fields and reads any one of them back by name
 * through GetField. Callers pass a field's exact name as text, and the switch maps that text to
 * the matching field.
 */
namespace WpfApplication1
{
    public class ClassContact
    {
        public string Name;
        public string Address;
        public string Tel;
        public string Mobil;
        public string Work;
        public string Fax;
        public string Email;
        public string Email_Ex1;
        public string Email_Ex2;
        public string Web;
        public string Skype;
        public string Birth;
        public string Note;
        public string GUID;
        public string ID;

        /// <summary>
        /// Matching is exact and case-sensitive: GetField("Tel") returns Tel, but "tel" or an
        /// unknown name matches no case and returns the empty string. A known name whose field was
        /// never assigned returns null.
        /// </summary>
        public string GetField(string FieldName)
        {
            // This default is the value returned when FieldName matches none of the cases below.
            string fieldvalue="";
            switch (FieldName)
            {
                case "Name":
                    fieldvalue = Name;
                    break;
                case "Address":
                    fieldvalue = Address;
                    break;
                case "Tel":
                    fieldvalue = Tel;
                    break;
                case "Mobil":
                    fieldvalue = Mobil;
                    break;
                case "Work":
                    fieldvalue = Work;
                    break;
                case "Fax":
                    fieldvalue = Fax;
                    break;
                case "Email":
                    fieldvalue = Email;
                    break;
                case "Email_Ex1":
                    fieldvalue = Email_Ex1;
                    break;
                case "Email_Ex2":
                    fieldvalue = Email_Ex2;
                    break;
                case "Web":
                    fieldvalue = Web;
                    break;
                case "Skype":
                    fieldvalue = Skype;
                    break;
                case "Birth":
                    fieldvalue = Birth;
                    break;
                case "Note":
                    fieldvalue = Note;
                    break;
                case "GUID":
                    fieldvalue = GUID;
                    break;
                case "ID":
                    fieldvalue = ID;
                    // A new field needs its own case here, or lookups by its name will return the
                    // empty string.
                    break;                
            }
            return fieldvalue;

        }
    }
}
