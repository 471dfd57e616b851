/*
 * Binds a metadata class to its activity: Activity always returns the type argument T.
 */
using System;
using System.Activities;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public abstract class ActivityMetadata<T> : ActivityMetadataBase
  {
    public override Type Activity
    {
      get
      {
        return typeof(T);
      }
    }
  }
}
