using System;
using System.ComponentModel;

namespace DRABELIO.Projects.Entities
{
    public interface IDrabelioEntity : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Validity and dirty state are settable by callers, not only computed.
        /// </summary>
        bool IsValid { get; set; }

        bool IsDirty { get; set; }

        /// <summary>
        /// Read-only; an entity cannot be marked new from outside.
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// Saves any changes to the underlying entity.
        /// </summary>
        /// <returns>true if operation completed successfully, false if fails </returns>
        bool Commit();

        /// <summary>
        /// Resets the underlying business object by cancelling any changes made.
        /// </summary>
        bool Cancel();
    }
}
