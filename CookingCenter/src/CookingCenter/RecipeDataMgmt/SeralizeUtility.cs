/*
 * Generic helpers that read objects from XML files and write objects to XML files with
 * XmlSerializer. Failures are reported by the return value, not by exceptions: errors are written
 * to the console and swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CookingCenter.RecipeDataMgmt
{
    /// <summary>
    /// Serialization implementation
    /// </summary>
    public static class SeralizeUtility
    {
        /// <summary>
        /// Deserailize the XML file to retrive recipe details
        /// </summary>
        public static T CreateObjectFromXmlFile<T>(string filePath)
        {
            // default(T), which is null for classes, is returned when the file is missing, empty
            // or not valid XML for T.
            T data = default(T);
            try
            {
                if (File.Exists(filePath))
                {
                    //Read the file contents 
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        // The whole file is read into a string first, so an empty file is caught
                        // before the serializer sees it.
                        string streamText = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(streamText))
                        {
                            XmlSerializer Xserializer = new XmlSerializer(typeof(T));
                            using (StringReader sReader = new StringReader(streamText))
                            {
                                data = (T)Xserializer.Deserialize(sReader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return data;
        }

        /// <summary>
        /// Serialize the recipe details in to XML file
        /// </summary>
        public static bool SerializeObjectToXmlFile<T>(string filePath, T obj)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    using (StringWriter stringWriter = new StringWriter())
                    {
                        XmlSerializer Xserializer = new XmlSerializer(typeof(T));
                        // An empty namespace set keeps the xsi and xsd declarations off the root
                        // element.
                        Xserializer.Serialize(stringWriter, obj, new XmlSerializerNamespaces());//create object into xml
                        string streamText = stringWriter.ToString();
                        // Overwrites any existing file and writes UTF-16, which matches the
                        // encoding that a StringWriter names in the XML declaration.
                        using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.Unicode))//write as stream
                        {
                            sw.Write(streamText);
                            // True only after the text is written. Any exception, such as a
                            // missing folder, gives false.
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return false;
        }
    }
}
