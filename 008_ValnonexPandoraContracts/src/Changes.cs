using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
	/// <summary>
	/// Объект с изменением записей
	/// </summary>
	/// <typeparam name="T">Тип записей</typeparam>
	public class Changes<T>
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public Changes(bool createEmpty = false)
		{
			// Without createEmpty, the lists stay null until they are assigned.
			if (createEmpty)
			{
				ForAdd = new List<T>();
				ForUpdate = new List<T>();
				ForDelete = new List<T>();
			}
		}

		/// <summary>
		/// Записи для обновления
		/// </summary>
		public List<T> ForUpdate { get; set; }

		/// <summary>
		/// Записи для добавления
		/// </summary>
		public List<T> ForAdd { get; set; }

		/// <summary>
		/// Записи для удаления
		/// </summary>
		public List<T> ForDelete { get; set; }
		/// <summary>
		/// Needs all three lists to be non-null, for example after construction with createEmpty
		/// set to true.
		/// </summary>
		public bool HasChanges => ForUpdate.Count > 0 
		                          || ForAdd.Count > 0 
		                          || ForDelete.Count > 0;
	}

}
