/*
 * Lets a type write itself as XML, given a writer and a name hint.
 */
using System.Xml;

namespace Azure.Core
{
    internal interface IXmlSerializable
    {
        void Write(XmlWriter writer, string nameHint);
    }
}
