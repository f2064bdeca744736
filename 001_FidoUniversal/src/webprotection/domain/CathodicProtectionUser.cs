/*
 * Supplies a HashApplicationUser subclass with numeric codes and a constructor that passes the
 * user on unchanged. Tree item type codes run from 1 for zones to 40 for points, in steps of 10
 * after the first. Right IDs are grouped by range, and every RIGHT_ value is distinct, so no two
 * rights share an ID. Only the tree codes, the operator ID and four rights are public; the rest
 * can be used only inside this class.
 */
namespace FidoUniversal.webprotection.domain
{
    public class CathodicProtectionUser : HashApplicationUser
    {
        // Security Tree
        public const int ZONE_ITEM = 1;
        public const int MANAGER_ITEM = 10;
        public const int PLANT_ITEM = 20;
        public const int SYSTEM_ITEM = 30;
        public const int POINT_ITEM = 40;

        // RIGHTS **********************************************************************************
        public const int RIGHT_OPERATOR_ID = 0; // recupera l'operatore loggato

        // WEBPROCAT  ------------------------------------------------
        private const int RIGHT_WEBPROCAT_ENABLED = 1;
        /// <summary>
        /// IDs 1 to 90 form the WEBPROCAT block, one decade per area: import in the 10s, census
        /// 20s, map 30s, measure 40s, analysis 50s, report 60s, process 70s, programming 80s and
        /// insulation 90.
        /// </summary>
        private const int RIGHT_WEBPROCAT_IMPORT_VISIBLE = 10;
        private const int RIGHT_WEBPROCAT_IMPORT_EXTRA = 11;
        private const int RIGHT_WEBPROCAT_CENSUS_VISIBLE = 20;
        private const int RIGHT_WEBPROCAT_CENSUS_INSERT = 21;
        private const int RIGHT_WEBPROCAT_CENSUS_UPDATE = 22;
        private const int RIGHT_WEBPROCAT_CENSUS_DELETE = 23;
        private const int RIGHT_WEBPROCAT_CENSUS_SAP = 24;
        private const int RIGHT_WEBPROCAT_CENSUS_OPERATOR = 25;
        private const int RIGHT_WEBPROCAT_CENSUS_ATTACHMENTS_VISIBLE = 26;
        private const int RIGHT_WEBPROCAT_CENSUS_ATTACHMENTS_INSERT = 27;
        private const int RIGHT_WEBPROCAT_CENSUS_ATTACHMENTS_UPDATE = 28;
        private const int RIGHT_WEBPROCAT_CENSUS_ATTACHMENTS_DELETE = 29;
        /// <summary>
        /// These census rights sit at 10021 to 10023, outside the 20s block, so a range test on 20
        /// to 29 would not include them.
        /// </summary>
        private const int RIGHT_WEBPROCAT_CENSUS_POINT_ADVANCED_VISIBLE = 10021;
        private const int RIGHT_WEBPROCAT_CENSUS_CYCLE_EDIT = 10022;
        private const int RIGHT_WEBPROCAT_CENSUS_ONLY_FILL = 10023;
        private const int RIGHT_WEBPROCAT_MAP_VISIBLE = 30;
        private const int RIGHT_WEBPROCAT_MAP_UPDATE = 31;
        private const int RIGHT_WEBPROCAT_NETWORK_MAP_VISIBLE = 32;
        private const int RIGHT_WEBPROCAT_NETWORK_MAP_UPDATE = 33;
        private const int RIGHT_WEBPROCAT_MEASURE_VISIBLE = 40;
        private const int RIGHT_WEBPROCAT_MEASURE_INSERT = 41;
        private const int RIGHT_WEBPROCAT_MEASURE_UPDATE = 42;
        private const int RIGHT_WEBPROCAT_MEASURE_DELETE = 43;
        private const int RIGHT_WEBPROCAT_MEASURE_COPY = 44;
        private const int RIGHT_WEBPROCAT_MEASURE_MOVE = 45;
        private const int RIGHT_WEBPROCAT_MEASURE_CHARTING = 46;
        private const int RIGHT_WEBPROCAT_MEASURE_COMMON = 47;
        private const int RIGHT_WEBPROCAT_MEASURE_EDITOR = 48;
        private const int RIGHT_WEBPROCAT_MEASURE_TRASH = 49;
        /// <summary>
        /// Measure rights beyond the 40s block use six-digit IDs; TP_FREE is public and so usable
        /// outside this class.
        /// </summary>
        private const int RIGHT_WEBPROCAT_MEASURE_TOOLTIP_COMPLETE = 100041;
        public const int RIGHT_WEBPROCAT_MEASURE_TP_FREE = 100042;
        private const int RIGHT_WEBPROCAT_KT_ANALYSIS_VISIBLE = 50;
        private const int RIGHT_WEBPROCAT_KT_ANALYSIS_NEW_GENERATION = 51;
        private const int RIGHT_WEBPROCAT_REPORT_VISIBLE = 60;
        private const int RIGHT_WEBPROCAT_REPORT_CENSUS = 61;
        private const int RIGHT_WEBPROCAT_REPORT_UTIL = 62;
        private const int RIGHT_WEBPROCAT_REPORT_MEASURE = 63;
        private const int RIGHT_WEBPROCAT_REPORT_AUTHORITY = 64;
        private const int RIGHT_WEBPROCAT_REPORT_AUTHORITY_NEW_GENERATION = 65;
        private const int RIGHT_WEBPROCAT_REPORT_DEVICE = 66;
        private const int RIGHT_WEBPROCAT_PROCESS_VISIBLE = 70;
        private const int RIGHT_WEBPROCAT_PROCESS_ACTION = 71;
        private const int RIGHT_WEBPROCAT_PROGRAMMING_VISIBLE = 80;
        private const int RIGHT_WEBPROCAT_PROGRAMMING_EDIT = 81;
        private const int RIGHT_WEBPROCAT_PROGRAMMING_SIMULATION = 82;
        private const int RIGHT_WEBPROCAT_PROGRAMMING_MOVE = 83;
        private const int RIGHT_WEBPROCAT_INSULATION_VISIBLE = 90;

        // WEBCOMMLINK  ----------------------------------------------
        private const int RIGHT_WEBCOMMLINK_ENABLED = 100;
        /// <summary>
        /// WEBCOMMLINK rights occupy 100 to 122, and WEBPROTECTION has the single ID 200.
        /// </summary>
        private const int RIGHT_WEBCOMMLINK_MONITOR_VISIBLE = 110;
        private const int RIGHT_WEBCOMMLINK_DEVICE_VISIBLE = 120;
        private const int RIGHT_WEBCOMMLINK_POWER_SUPPLY = 121;
        private const int RIGHT_WEBCOMMLINK_UNINSTALLATION = 122;

        // WEBPROTECTION  ----------------------------------------------
        private const int RIGHT_WEBPROTECTION_ENABLED = 200;

        /// <summary>
        /// These two WEBPROCAT-named rights take 300 and 301, outside the 1 to 90 block.
        /// </summary>
        private const int RIGHT_WEBPROCAT_OPERATOR_MEASURE_ADMINISTRATOR = 300;
        private const int RIGHT_WEBPROCAT_OPERATOR_MEASURE_CHECK_REPORT_RECEVIER = 301;

        // RIGHT FOR MOBILE APP --------------------------------------
        private const int RIGHT_SETTINGS_PHONE_ENABLED = 1000;
        /// <summary>
        /// Mobile-app rights use 1000 to 1003; the public FIDO zero-measure and superuser rights
        /// sit at 10001 and 10002.
        /// </summary>
        private const int RIGHT_ELRAREX_ALARM_ENABLED = 1001;
        private const int RIGHT_ELRAREX_STATUS_REPORT_ENABLED = 1002;
        private const int RIGHT_FIDO_SYNCRONIZATION_ENABLED = 1003;
        public const int RIGHT_FIDO_ZERO_MEASURE_SELECT = 10001;
        public const int RIGHT_FIDO_SUPERUSER = 10002;

        // DEFAULT ---------------------------------------------------
        private const int DEFAULT_OPERATOR = 1;

        /// <summary>
        /// No rights are set here; the constructor only forwards the user to HashApplicationUser.
        /// </summary>
        public CathodicProtectionUser (SecurityUser user) : base (user)
		{
		}
    }
}
