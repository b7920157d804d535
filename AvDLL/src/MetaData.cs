using System;

namespace AvDLL
{
    /// <summary>
    /// One decoded metadata element. The engine supplies the description, identifier, format and
    /// value; everything else comes from the definition of the identifier, and is null when the
    /// identifier has none.
    /// </summary>
    public class MetaData : IMetaData
    {
        public string Description { get; set; }
        public MetaDataUID Identifier { get; set; }
        public string Format { get; set; }
        public Object Value { get; set; }

        public Type SystemType { get { return Definition == null ? null : Definition.systemType; } }
        public string Tag { get { return Definition == null ? null : Definition.tag; } }
        public string MappedUDS { get { return Definition == null ? null : Definition.mappedUds; } }
        public string ESD { get { return Definition == null ? null : Definition.esd; } }
        public string ESDName { get { return Definition == null ? null : Definition.esdName; } }
        public string UDS { get { return Definition == null ? null : Definition.uds; } }
        public string UDSName { get { return Definition == null ? null : Definition.udsName; } }
        public string Units { get { return Definition == null ? null : Definition.units; } }
        public string ShortName { get { return Definition == null ? null : Definition.shortName; } }

        private MetaDataDefinition Definition
        {
            get
            {
                MetaDataDefinition definition;
                return MetaDataDefinition.DEFINITIONS.TryGetValue(Identifier, out definition) ? definition : null;
            }
        }
    }
}
