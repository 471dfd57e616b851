using System.Linq;
using System.Xml.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Utils
{
    /// <summary>
    /// Класс, объединяющий скрипты схемы БД в один скрипт.
    /// </summary>
    public class XmlScriptCompactor:IXmlScriptCompactor
    {
        /// <summary>
        /// Метод, объединяющий скрипты схемы БД в один скрипт.
        /// </summary>
        /// <param name="root">Наименование корневого элемента объединённого скрипта.</param>
        /// <param name="scripts">Объединяемые скрипты.</param>
        /// <returns>Объединённый скрипт схемы БД.</returns>
        public string Compact(string root, System.Collections.Generic.List<string> scripts)
        {
            var newDoc = new XElement(root);
            // Scripts that are not well-formed XML are skipped silently. If none parse, an empty
            // string is returned.
            var storeContent = scripts.Where(TryParse).ToArray();
            if (storeContent.Length == 0)
            {
                return string.Empty;
            }

            foreach (var store in storeContent.Select(XDocument.Parse))
            {
                if (store.Root != null)
                {
                    // Only the children of each root are merged under the new root. The original
                    // root elements and their attributes are dropped.
                    newDoc.Add(store.Root.Elements());
                }
            }

            XDocument xmlDoc = new XDocument(
                new XDeclaration("1.0", System.Text.Encoding.UTF8.WebName, "yes"),
                newDoc);

            // XDocument.ToString omits the declaration, so it is prepended explicitly.
            return $"{xmlDoc.Declaration}{System.Environment.NewLine}{xmlDoc}";
        }

        /// <summary>
        /// Дополнительный метод для проверки.
        /// </summary>
        /// <param name="value">Проверяемый скрипт.</param>
        /// <returns>Результат проверки.</returns>
        private bool TryParse(string value)
        {
            var result = true;
            try
            {
                XDocument.Parse(value);
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
}
