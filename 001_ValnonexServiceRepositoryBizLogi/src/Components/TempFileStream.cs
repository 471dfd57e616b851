/*
 * FileStream that deletes its backing file when disposed; the flag makes close and delete run
 * once, the stream closes before the delete, and a failed delete is logged, not thrown.
 */
using System;
using System.IO;
using Valnonex.Common;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public class TempFileStream : FileStream
	{
		private bool disposed;

		public TempFileStream(string path, FileMode mode, FileAccess access)
			: base(path, mode, access)
		{
		}


		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.disposed = true;
				base.Dispose(disposing);
				try
				{
					File.Delete(this.Name);
				}
				catch (Exception ex)
				{
					LoggerManager.GetLog().Error("Error occurred while stream file {0}. {1}", this.Name, ex);
				}
			}
		}

	}
}
