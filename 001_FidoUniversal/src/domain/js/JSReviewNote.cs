/*
 * Review note with one flag per changed part (battery, filter, shunt, SIM, sampler board and
 * cable) plus free text.
 */
using System;


namespace FidoUniversal.domain.js
{
    public class JSReviewNote
    {
        public Boolean batteryChange;
        public Boolean filterChange;
        public Boolean shuntChange;
        public Boolean simChange;
        public Boolean samplerBoardChange;
        public Boolean cableChange;
        public String note;
    }
}
