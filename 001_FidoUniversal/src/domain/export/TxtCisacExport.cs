/*
 * Writes each downloaded measure of one scheduled event to its own text file in that measure's
 * download folder. export walks the measures, formats every value line and hands a header plus
 * those lines to writeCisacFile. The event supplies the device code and order code shown in each
 * header.
 */
using System;
using System.Collections.Generic;
using TorneLor.io;
using TorneLor.utility;
using FidoUniversal.jalroza.domain;
using GalviNia.logger;
using TorneLor.util;

namespace FidoUniversal.domain.export
{
    public class TxtCisacExport
    {
        private ScheduleEvent input;
        private IMap<Int32, FidoMeasure> mapMeasures;
        private Logger logger;
        public TxtCisacExport(ScheduleEvent input, IMap<Int32, FidoMeasure> mapMeasures, Logger logger)
        {
            this.input = input;
            this.mapMeasures = mapMeasures;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true only if every file was written, and also returns true for an empty map. A
        /// failed file is logged and the loop goes on with the remaining measures.
        /// </summary>
        public bool export()
        {
            bool export = true;
            foreach (FidoMeasure measure in mapMeasures.Values)
            {
                string filename = getTxtFilename(measure);
                string path = measure.DownloadDirpath;
                IList<String> textValues = convertToTextValues(measure.ListValues);
                bool isWritten = writeCisacFile(path, filename, measure, textValues);
                if (!isWritten)
                    logger.error("ERRORS WHILE WRITING MEASURE ON FILE {0} !", filename);
                export &= isWritten;
            }
            return export;
        }

        private string getTxtFilename(FidoMeasure measure)
        {
            return measure.getTxtFilename();
        }

        /// <summary>
        /// A null or empty value list gives an empty list, so the file then holds only the header.
        /// </summary>
        private IList<String> convertToTextValues(List<DateMeasureValueItem> listValues)
        {
            IList<String> textValues = new List<String>();
            if (listValues != null && listValues.Count > 0)
            {
                foreach (DateMeasureValueItem valueItem in listValues)
                    textValues.Add(toTextValue(valueItem));
            }
            return textValues;
        }

        /// <summary>
        /// Each line is the item's date-time with milliseconds, a semicolon, and then the value
        /// formatted by MathUtil.formatThreeValue.
        /// </summary>
        private string toTextValue(DateMeasureValueItem valueItem)
        {
            AStringBuilder builder = new AStringBuilder();
            builder.Append(DateFormatter.toLocaleDateTimeMillisComma(valueItem.ItemDateTime)).Append(";").
                    Append(MathUtil.formatThreeValue(valueItem.ItemValue.Value, true));
            return builder.ToString();
        }

        /// <summary>
        /// The header is four lines: the operator name or empty, the device code and order code
        /// joined by #, the measure unit, and the formatted max level or empty. With device G2-15
        /// and no order code, the second line is G2-15#. Success is read from the writer's
        /// last-result error flag.
        /// </summary>
        private bool writeCisacFile(string path, string filename, FidoMeasure measure, IList<String> textValues)
        {
            List<String> list = new List<String>(); 
            String operat = "";
            if (measure.Username != null)
                operat = measure.Username;
            list.Add(operat);
            String infos = input.DeviceCode;
            String order = (input.OrderCode == null || input.OrderCode.Length == 0) ? "" : input.OrderCode;
            list.Add(infos + "#" + order);
            list.Add(measure.MeasureUnit);
            String max = "";
            if (measure.MaxLevel != null)
                max = MathUtil.formatThreeValue(measure.MaxLevel, true);
            list.Add(max);
            list.AddRange(textValues);
            FileWriter fileWriter = new FileWriter(new AFile(path, filename).AbsolutePath, list, false, false);
            fileWriter.execute();
            return !fileWriter.ErrorOnLastResult;
        }



    }
}
