// Stand-in for the Torque X engine: the attributes that mark schema types, dependencies and clone-ignored properties.
using System;

namespace GarageGames.Torque.Core
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaType : Attribute
    {
        public string DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaDependency : Attribute
    {
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TorqueCloneIgnore : Attribute { }
}
