/*
 * SQLite row for one photo of a review action, linked by ReviewActionID, holding the photo's file
 * path and a numeric state.
 */
using SQLite;

namespace FidoUniversal.domain
{
    [Table("tblReviewPhoto")]
    public class ReviewPhoto
    {
        [PrimaryKey, AutoIncrement]
        public int? ReviewPhotoID { get; set; }
        [NotNull]
        public int? ReviewActionID { get; set; }
        [MaxLength(255)]
        public string PhotoPath { get; set; }
        /// <summary>
        /// 0 lost / 1 sent / 2 succeeded / 3 failed
        /// </summary>
        public int? PhotoState { get; set; }
    }
}
