/*
 * Holds integer positions and header and root flags for an element. ParentPointer and StartPointer
 * are nullable, so they may be left unset.
 */
namespace EMC.Api.Lib.Models
{
    public class EMCTreeHelper
    {
        public bool IsHeader { get; set; }

        public bool IsRoot { get; set; }

        public int HeaderPointer { get; set; }

        public int SelfPointer { get; set; }

        public int RootPointer { get; set; }

        public int? ParentPointer { get; set; }

        public int? StartPointer { get; set; }
    }
}
