/*
 * Acts as a XamlWriter filter: it forwards every node to an inner writer except attachable members
 * in the 2009 or 2010 workflow-designer presentation namespaces, along with everything nested
 * inside them. A member stack tells WriteEndMember which member it is closing. A depth counter
 * blocks forwarding while any such member is open. Disposing the filter also disposes the inner
 * writer.
 */
using System;
using System.Collections.Generic;
using System.Xaml;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    public class ViewStateCleaningWriter : XamlWriter
    {
        private const string SapNamespaceUri = @"http://schemas.microsoft.com/netfx/2009/xaml/activities/presentation";
        private const string Sap2010NamespaceUri = @"http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";

        /// <summary>
        /// Number of designer members currently open. Any value above zero swallows all nodes.
        /// </summary>
        private int _mAttachedPropertyDepth;

        public ViewStateCleaningWriter(XamlWriter innerWriter)
        {
            InnerWriter = innerWriter;
            MemberStack = new Stack<XamlMember>();
        }

        private XamlWriter InnerWriter { get; set; }
        private Stack<XamlMember> MemberStack { get; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (InnerWriter != null)
                {
                    ((IDisposable)InnerWriter).Dispose();
                    InnerWriter = null;
                }
                MemberStack.Clear();
            }
            base.Dispose(disposing);
        }
        public override XamlSchemaContext SchemaContext => InnerWriter.SchemaContext;

        public override void WriteEndMember()
        {
            // WriteEndMember carries no argument, so the stack supplies the member being closed.
            // Start and end calls must be balanced.
            var xamlMember = MemberStack.Pop();
            // Example: a designer member starts (depth 1), and a nested ordinary member's start
            // and end are swallowed. When the designer member ends, depth drops to 0, and that end
            // is not forwarded either.
            if (_mAttachedPropertyDepth > 0)
            {
                if (IsDesignerAttachedProperty(xamlMember))
                {
                    _mAttachedPropertyDepth--;
                }
            }
            else
            {
                InnerWriter.WriteEndMember();
            }
        }

        public override void WriteEndObject()
        {
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteEndObject();
            }
        }

        public override void WriteGetObject()
        {
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteGetObject();
            }
        }

        public override void WriteNamespace(NamespaceDeclaration namespaceDeclaration)
        {
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteNamespace(namespaceDeclaration);
            }
        }

        public override void WriteStartMember(XamlMember xamlMember)
        {
            MemberStack.Push(xamlMember);
            // The counter rises before the check, so the designer member's own start is never
            // forwarded.
            if (IsDesignerAttachedProperty(xamlMember))
            {
                _mAttachedPropertyDepth++;
            }
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteStartMember(xamlMember);
            }
        }

        public override void WriteStartObject(XamlType type)
        {
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteStartObject(type);
            }
        }

        public override void WriteValue(object value)
        {
            if (!(_mAttachedPropertyDepth > 0))
            {
                InnerWriter.WriteValue(value);
            }
        }

        /// <summary>
        /// The namespace comparison ignores case. Non-attachable members in these namespaces pass
        /// through.
        /// </summary>
        private static bool IsDesignerAttachedProperty(XamlMember xamlMember) =>
            xamlMember.IsAttachable &&
            (xamlMember.PreferredXamlNamespace.Equals(SapNamespaceUri, StringComparison.OrdinalIgnoreCase) ||
             xamlMember.PreferredXamlNamespace.Equals(Sap2010NamespaceUri, StringComparison.OrdinalIgnoreCase));
    }
}
