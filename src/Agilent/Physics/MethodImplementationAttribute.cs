using System;

namespace Agilent.Physics
{
    // The body that every implementation of the marked interface method carries.
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodImplementationAttribute : Attribute
    {
        private string m_Implementation;

        public string Implementation
        {
            get { return m_Implementation; }
        }

        /// <summary>
        /// The value is stored as given, and Implementation returns it unchanged, null included.
        /// </summary>
        public MethodImplementationAttribute(string implementation)
        {
            m_Implementation = implementation;
        }
    }
}
