using System;

namespace JalvaTor.Brivaria_certificate.util {
    public static class DateUtilImpl {

        public enum DateComparisonResult {
            Earlier,
            Later
        }

        /// <summary>
        /// Earlier when the day lies more than two months before today; the same day two months
        /// back still counts as Later.
        /// </summary>
        public static DateComparisonResult DateLessThen2Month(DateTime date) {
            if (date.Date < DateTime.Today.AddMonths(-2)) {
                return DateComparisonResult.Earlier;
            }
            return DateComparisonResult.Later;
        }
    }
}
