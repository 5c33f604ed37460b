using System;

namespace QuateVia.levels
{
    /// <summary>
    /// The type of the value a module parameter takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TemplateAttribute : Attribute
    {
        public readonly Type type;

        public TemplateAttribute(Type type)
        {
            this.type = type;
        }
    }
}
