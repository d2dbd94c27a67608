/*
 * A mutable key/value record with an optional description and a flag marking it as a command-line
 * setting, stored in the shared RuntimeParameters table.
 */
namespace FenraLia.RuntimeInfo
{
    public class RuntimeParameter
    {
        private string key;
        private object value;
        private string description;
        private bool isCommandLineParameter;

        public RuntimeParameter(string key, 
            object value, 
            string description, 
            bool isCommandLineParameter)
        {
            Key                    = key;
            Value                  = value;
            Description            = description;
            IsCommandLineParameter = isCommandLineParameter;
        }

        /// <summary>
        /// Leaves Description null and IsCommandLineParameter false; a null Description keeps the
        /// entry out of RuntimeParameters.DescriptionTable.
        /// </summary>
        public RuntimeParameter(string key, object value)
        {
            Key = key;
            Value = value;
        }
        
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Any object is accepted; readers in RuntimeParameters use its ToString text, parse it as
        /// bool or int, or cast it to ArrayList.
        /// </summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Description 
        {
            get { return description; }
            set { description = value; }
        }

        public bool IsCommandLineParameter
        {
            get { return isCommandLineParameter; }
            set { isCommandLineParameter = value; }
        }
    }
}
