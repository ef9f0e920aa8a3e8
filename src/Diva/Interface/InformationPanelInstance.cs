/*
 * Builds the panel's text from the given InformationData by reflection over its public fields, and
 * keeps that data so DataExists reports whether there is any to show.
 */
using System.Reflection;
using UnityEngine.UI;

namespace Diva.Interface
{
    /// <summary>
    /// Shows the scan details of InformationData, one "name: value" line for each field that is
    /// not empty.
    /// </summary>
    public class InformationPanelInstance : AnnotationPanel
    {
        public Text _information_text;

        public override void Initialize()
        {
            _widget_type = WidgetType.Information;
        }

        public override bool DataExists()
        {
            return _annotation_data != null;
        }

        public override void UpdateData(object data)
        {
            InformationData information_data = (InformationData)data;
            // Stored even when null, so passing null makes DataExists false again.
            _annotation_data = information_data;

            string text = "";
            if (information_data != null)
            {
                // _patient_name shows as "patient name: ...".
                foreach (FieldInfo field in typeof(InformationData).GetFields())
                {
                    // Every public field of InformationData is read as a string.
                    string value = (string)field.GetValue(information_data);
                    if (value.Length > 0)
                    {
                        text += field.Name.Substring(1).Replace('_', ' ') + ": " + value + "\n";
                    }
                }
            }
            // Null data leaves the text empty, which clears the panel.
            _information_text.text = text;
        }
    }
}
