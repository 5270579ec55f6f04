/*
 * Settings for printing labels on a page: page size name, label size, margin and gaps in
 * millimetres, an offer-format flag and whether the price is shown.
 */
namespace PrivaNo.Core.Models
{
    public class LabelPrintConfig
    {
        public bool FormatoOferta { get; set; } = false;
        public string PageSizeName { get; set; } = "A4";
        public float LabelWidthMm { get; set; } = 50.0f;
        public float LabelHeightMm { get; set; } = 30.0f;
        public float PageMarginMm { get; set; } = 10.0f;
        public float HorizontalGapMm { get; set; } = 2.0f;
        public float VerticalGapMm { get; set; } = 2.0f;
        
        /// <summary>
        /// These have no defaults, so both counts start at zero.
        /// </summary>
        public int LabelsPerRow { get; set; }
        public int LabelsPerColumn { get; set; }
        public bool MostrarPrecio { get; set; } = true;
    }
}
