// Stand-in for the Service Manager SDK: an in-memory Service Manager server holding management
// packs and objects. Only the members that the plug-in, its example and its tests call.
namespace Microsoft.EnterpriseManagement
{
    using System;
    using System.Collections.Generic;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.Configuration;

    /// <summary>
    /// A connection to the Service Manager server. Every server name reaches the one in-memory
    /// server of this process.
    /// </summary>
    public class EnterpriseManagementGroup
    {
        private static readonly Dictionary<Guid, ManagementPack> managementPacks = new Dictionary<Guid, ManagementPack>();
        private static readonly Dictionary<Guid, EnterpriseManagementObject> objects = new Dictionary<Guid, EnterpriseManagementObject>();

        public EnterpriseManagementGroup(string serverName)
        {
        }

        public void ImportManagementPack(ManagementPack managementPack)
        {
            managementPacks[managementPack.Id] = managementPack;
        }

        public ManagementPack GetManagementPack(Guid id)
        {
            return managementPacks[id];
        }

        /// <summary>
        /// Gives a copy of the stored object: its changes stay on the copy until Commit.
        /// </summary>
        public EnterpriseManagementObject GetObject(Guid id)
        {
            EnterpriseManagementObject stored;
            if (!objects.TryGetValue(id, out stored))
            {
                throw new KeyNotFoundException("No object with id " + id);
            }
            return stored.Copy();
        }

        internal void Store(EnterpriseManagementObject emo)
        {
            objects[emo.Id] = emo.Copy();
        }
    }
}

namespace Microsoft.EnterpriseManagement.Common
{
    using System;
    using System.Collections.Generic;
    using Microsoft.EnterpriseManagement.Configuration;

    public class EnterpriseManagementObject
    {
        private readonly EnterpriseManagementGroup group;
        private readonly Dictionary<string, PropertyValue> values = new Dictionary<string, PropertyValue>();

        public EnterpriseManagementObject(EnterpriseManagementGroup group, Guid id)
        {
            this.group = group;
            Id = id;
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// The value of a property that the class declares. A property that the class does not
        /// declare throws.
        /// </summary>
        public PropertyValue this[ManagementPackClass managementPackClass, string propertyName]
        {
            get
            {
                if (!managementPackClass.PropertyNames.Contains(propertyName))
                {
                    throw new ArgumentException(managementPackClass.Name + " has no property " + propertyName);
                }
                var key = managementPackClass.Name + "/" + propertyName;
                PropertyValue value;
                if (!values.TryGetValue(key, out value))
                {
                    values.Add(key, value = new PropertyValue());
                }
                return value;
            }
        }

        /// <summary>
        /// Stores this object with all its values on the server, in place of the stored one.
        /// </summary>
        public void Commit()
        {
            group.Store(this);
        }

        internal EnterpriseManagementObject Copy()
        {
            var copy = new EnterpriseManagementObject(group, Id);
            foreach (var pair in values)
            {
                copy.values.Add(pair.Key, new PropertyValue { Value = pair.Value.Value });
            }
            return copy;
        }
    }

    public class PropertyValue
    {
        public object Value { get; set; }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }
}

namespace Microsoft.EnterpriseManagement.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// A management pack read from its XML: the Guid attribute of its root, its ClassType elements
    /// with their Property elements, and its EnumerationValue elements, each by its ID.
    /// </summary>
    public class ManagementPack
    {
        private readonly Dictionary<string, ManagementPackClass> classes = new Dictionary<string, ManagementPackClass>();
        private readonly Dictionary<string, ManagementPackEnumeration> enumerations = new Dictionary<string, ManagementPackEnumeration>();

        public ManagementPack(XElement xml)
        {
            Id = new Guid((string)xml.Attribute("Guid"));
            foreach (var classType in xml.Descendants("ClassType"))
            {
                var name = (string)classType.Attribute("ID");
                classes.Add(name, new ManagementPackClass(name, classType.Elements("Property").Select(p => (string)p.Attribute("ID"))));
            }
            foreach (var value in xml.Descendants("EnumerationValue"))
            {
                enumerations.Add((string)value.Attribute("ID"), new ManagementPackEnumeration());
            }
        }

        public Guid Id { get; private set; }

        public ManagementPackClass GetClass(string name)
        {
            return classes[name];
        }

        public ManagementPackEnumeration GetEnumeration(string name)
        {
            return enumerations[name];
        }
    }

    public class ManagementPackClass
    {
        internal ManagementPackClass(string name, IEnumerable<string> propertyNames)
        {
            Name = name;
            PropertyNames = new HashSet<string>(propertyNames);
        }

        internal string Name { get; private set; }

        internal HashSet<string> PropertyNames { get; private set; }
    }

    /// <summary>
    /// An enumeration value. Its management pack hands out one instance, so values compare by
    /// reference.
    /// </summary>
    public class ManagementPackEnumeration
    {
    }
}
