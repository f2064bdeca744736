/*
 * Describes a file store keyed by nullable root or point IDs and measure IDs, with most methods
 * also taking a channel ID; results come back as success flags, paths or revision numbers.
 */
using System;

namespace FidoUniversal.jalroza
{
    public interface IJalroZaFileSystem
    {
        /// <summary>
        /// Overload without a channel ID, unlike the one below.
        /// </summary>
        bool fileExist(int? rootID, int? measureID);
        bool fileExist(int? rootID, int? measureID, int channelID);
        //it doesn't check if the file exit or not
        String getFilePath(int? rootID, int? measureID, int channelID);
        String getFolderPath();
        bool deleteMeasureFile(int? rootID, int? measureID, int channelID);
        bool forcefullyDeleteMeasureFile(int? rootID, int? measureID, int channelID);
        void makeRootDir(int? rootID);
        bool pushMeasure(int? pointID, int? measureID, int channelID);
        bool popMeasure(int? pointID, int? measureID, int channelID);
        bool clearMeasure(int? pointID, int? measureID, int channelID);
        int getMeasureRevision(int? pointID, int? measureID, int channelID);
    }
}
