using System.Collections;
using System.Collections.Generic;

namespace JalvaTor.Brivaria_certificate.models
{
    /// <summary>
    /// Statistics report: its header (post, workstation, period, the goods and senders filtered
    /// on) and the rows of counts per status followed by the total row.
    /// </summary>
    public class CertificateStat
    {
        public string BelmevelInfo { get; set; }
        public string Arm { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public IList<string> LstExporters { get; set; }
        public IList<string> LstGoods { get; set; }
        public IList StatList { get; set; }
    }
}
