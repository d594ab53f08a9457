//------------------------------------------------------------------------------
// Strongly typed access to the strings of ResFrmCreateXml.resx, in the form that Visual Studio's
// ResXFileCodeGenerator writes.
//------------------------------------------------------------------------------

namespace FIUReporting.Resources {
    using System;

    internal class ResFrmCreateXml {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ResFrmCreateXml() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("FIUReporting.Resources.ResFrmCreateXml", typeof(ResFrmCreateXml).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ValExcelReportType {
            get {
                return ResourceManager.GetString("ValExcelReportType", resourceCulture);
            }
        }

        internal static string KeyValFailStatus {
            get {
                return ResourceManager.GetString("KeyValFailStatus", resourceCulture);
            }
        }

        internal static string KeyValSuccessStatus {
            get {
                return ResourceManager.GetString("KeyValSuccessStatus", resourceCulture);
            }
        }

        internal static string XmlFileCreateSuccess {
            get {
                return ResourceManager.GetString("XmlFileCreateSuccess", resourceCulture);
            }
        }

        internal static string SchemaValSuccessStatus {
            get {
                return ResourceManager.GetString("SchemaValSuccessStatus", resourceCulture);
            }
        }

        internal static string SchemaValFailStatus {
            get {
                return ResourceManager.GetString("SchemaValFailStatus", resourceCulture);
            }
        }

        internal static string DataQualityValSuccessStatus {
            get {
                return ResourceManager.GetString("DataQualityValSuccessStatus", resourceCulture);
            }
        }

        internal static string DataQualityValFailStatus {
            get {
                return ResourceManager.GetString("DataQualityValFailStatus", resourceCulture);
            }
        }

        internal static string HashXmlFileCreateSuccess {
            get {
                return ResourceManager.GetString("HashXmlFileCreateSuccess", resourceCulture);
            }
        }
    }
}
