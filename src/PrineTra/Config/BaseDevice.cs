/*
 * Base for configured devices: holds a name, a numeric id and a type that subclasses set through
 * _type, plus the separator and terminator their text encodings use, whose first field is the type
 * number.
 */
using System;
using System.Xml.Serialization;

namespace PrineTra.Config
{
    public class BaseDevice : IConfigItem
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public DeviceType Type { get { return _type; } }

        protected DeviceType _type;
        public const char Separator = '.';
        public const char End = ':';

        public BaseDevice()
        {
        }

        public virtual string ToInternal()
        {
            return ((int)_type).ToString();
        }
        public virtual string ToInternalMethod()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Subclasses that can be parsed override this; the base version throws
        /// NotSupportedException.
        /// </summary>
        public virtual bool FromInternal(string value)
        {
            throw new NotSupportedException();
        }
    }
}
