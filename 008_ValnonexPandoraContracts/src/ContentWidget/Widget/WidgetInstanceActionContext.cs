/*
 * Extends BehaviorActionContext with a widget instance id and a widget Guid.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget;

public class WidgetInstanceActionContext : BehaviorActionContext
{
    public Guid Id { get; set; }
    public Guid Widget { get; set; }
}
