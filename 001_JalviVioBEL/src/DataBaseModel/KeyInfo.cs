/*
 * Holds one name for a key, fixed at construction and read-only.
 */
namespace JalviVio.BEL.DataBaseModel
{
    public class KeyInfo
    {
        private string _name;

        public KeyInfo(string Name)
        {
            _name = Name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
