using System;
using System.ComponentModel;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// An attribute a report can show as a column. Two reported attributes are equal when their
    /// ISOGEN names (Id) are, whatever their context.
    /// </summary>
    public class ReportedAttribute : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        public ReportedAttribute(IStyleModel styleModel, string attributeName, string context, ReportDefinition reportDefinition)
        {
            Id = ReportDefinition.GetIsogenName(styleModel, attributeName);
            Context = context ?? string.Empty;
            ReportDefinition = reportDefinition;

            // The display name is the one the report's AttributeName values give the attribute.
            StylePropertyDescriptor attributeNameDescriptor = reportDefinition.ReportSettingsCollectionNode.GetMemberPropertyDescriptor(ReportDefinition.AttributeNameMember);
            ValidValue value = attributeNameDescriptor == null ? null : attributeNameDescriptor.ValidValues.FirstOrDefault(
                v => string.Equals(v.Value, attributeName, StringComparison.OrdinalIgnoreCase) || string.Equals(v.Value, Id, StringComparison.OrdinalIgnoreCase));
            DisplayName = value == null || string.IsNullOrEmpty(value.DisplayName) ? attributeName : value.DisplayName;
        }

        /// <summary>Raises "IsReported" when the report's columns change (the report holds the handler weakly).</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_propertyChanged == null)
                {
                    PropertyChangedEventManager.AddHandler(ReportDefinition, OnReportChanged, "SortedColumns");
                }

                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                if (_propertyChanged == null)
                {
                    PropertyChangedEventManager.RemoveHandler(ReportDefinition, OnReportChanged, "SortedColumns");
                }
            }
        }

        /// <summary>The ISOGEN attribute name.</summary>
        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>The POD context; empty for none.</summary>
        public string Context { get; private set; }

        public ReportDefinition ReportDefinition { get; private set; }

        /// <summary>True when the report has a column for this attribute.</summary>
        public bool IsReported
        {
            get { return ReportDefinition.HasColumn(this); }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReportedAttribute;
            return other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Id);
        }

        public override string ToString()
        {
            return DisplayName;
        }

        private void OnReportChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("IsReported"));
            }
        }
    }
}
