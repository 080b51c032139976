/*
 * Declares six identical assembly-level attribute classes named CppInlineNamespaceAttribute, one
 * in each nested namespace e, f, j, k, l and n. Each may be applied to an assembly more than once
 * and takes one string argument.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;

namespace vc.cppcli.attributes
{
    namespace e
    {
        /// <summary>
        /// The six classes share one name, so code that applies one must qualify it with its
        /// namespace to choose which of them it means.
        /// </summary>
        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            /// <summary>
            /// The argument is not stored in any field or property. It remains only as the
            /// constructor argument in assembly metadata, where CustomAttributeData can read it.
            /// </summary>
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
    
    namespace f
    {

        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
    
    namespace j
    {
        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
    
    namespace k
    {
        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
    
    namespace l
    {
        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
    
    namespace n
    {
        [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
        internal class CppInlineNamespaceAttribute : Attribute
        {
            public CppInlineNamespaceAttribute(string _param1)
            {
            }
        }
    }
}
