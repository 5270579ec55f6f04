/*
 * Converts products to and from semicolon-separated text. The three writers emit a sep=; hint
 * line, a header in AllColumns order, and one row per product (or one example row).
 * ImportProductos reads such a file back into ProductoImportDto records plus per-row error
 * messages. Writers and reader share a small encoding: Escape and ParseLine agree on quoted fields
 * and doubled quotes, and FormatForExcel's ="value" wrapper on the code is undone by
 * CleanExcelFormat. All members are static, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PrivaNo.Core.Services
{
    public class CsvService
    {
        /// <summary>
        /// Used for writing and by Escape, but ParseLine splits on a literal ';', so changing this
        /// alone would not change how files are read back.
        /// </summary>
        private const string Separator = ";";

        public static void GenerateTemplate(string filePath)
        {
            var sb = new StringBuilder();
            // Spreadsheet programs read this first line as the delimiter hint, and ImportProductos
            // skips any first line starting with "sep=".
            sb.AppendLine("sep=;");
            sb.AppendLine(string.Join(Separator, AllColumns));
            // Ejemplo
            var example = "PROD001;Producto Ejemplo;Descripcion del producto;100.00;80.00;50;Unidad;General;TRUE";
            // The example row follows AllColumns order; its plain code without the =" wrapper
            // still imports, because CleanExcelFormat returns it unchanged.
            sb.AppendLine(example);
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Reads each property by name through reflection, so any object shape is accepted: a
        /// missing or throwing property becomes an empty text field, or "0" in a numeric column.
        /// </summary>
        public static void ExportProductos(List<object> productos, string filePath)
        {
            var sb = new StringBuilder();
            sb.AppendLine("sep=;");
            sb.AppendLine(string.Join(Separator, AllColumns));

            foreach (var p in productos)
            {
                var line = new List<string>();
                // The code bypasses Escape because FormatForExcel does its own quoting and
                // doubling of quotes.
                line.Add(FormatForExcel(GetProp(p, "Codigo")));
                line.Add(Escape(GetProp(p, "Nombre")));
                line.Add(Escape(GetProp(p, "Descripcion")));
                // A decimal 12.5 becomes "12.50"; a value that is not decimal, double or float,
                // such as an int stock of 50, is written with plain ToString as "50".
                line.Add(FormatDecimal(GetPropValue(p, "PrecioVenta")));
                line.Add(FormatDecimal(GetPropValue(p, "Costo")));
                line.Add(FormatDecimal(GetPropValue(p, "StockActual")));
                line.Add(Escape(GetProp(p, "UnidadMedida")));
                line.Add(Escape(GetProp(p, "Categoria")));
                // A bool property is written as "True" or "False", which ParseBool reads back
                // case-insensitively.
                line.Add(Escape(GetProp(p, "Activo")));
                
                sb.AppendLine(string.Join(Separator, line));
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Typed variant writing the same columns in the same order; a product without a category
        /// gets an empty Categoria field.
        /// </summary>
        public static void ExportProductosEntities(List<Core.Entities.Producto> productos, string filePath)
        {
             var sb = new StringBuilder();
            sb.AppendLine("sep=;");
            sb.AppendLine(string.Join(Separator, AllColumns));

            foreach (var p in productos)
            {
                var line = new List<string>
                {
                    FormatForExcel(p.Codigo), // Forzar texto
                    Escape(p.Nombre),
                    Escape(p.Descripcion),
                    FormatDecimal(p.PrecioVenta),
                    FormatDecimal(p.Costo),
                    FormatDecimal(p.StockActual),
                    Escape(p.UnidadMedida),
                    Escape(p.Categoria?.Nombre ?? ""),
                    Escape(p.Activo.ToString())
                };
                sb.AppendLine(string.Join(Separator, line));
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Productos holds only rows that parsed; Errors holds one message per failed row or one
        /// for an empty file. Missing required header columns throw instead of landing here.
        /// </summary>
        public class ImportResult
        {
            public List<ProductoImportDto> Productos { get; set; } = new List<ProductoImportDto>();
            public List<string> Errors { get; set; } = new List<string>();
        }

        /// <summary>
        /// Optional fields are filled with defaults by ImportProductos when a column is absent or
        /// blank, so only Codigo, Nombre and PrecioVenta come straight from the row.
        /// </summary>
        public class ProductoImportDto
        {
            public string Codigo { get; set; }
            public string Nombre { get; set; }
            public string Descripcion { get; set; }
            public decimal PrecioVenta { get; set; }
            public decimal Costo { get; set; }
            public decimal StockActual { get; set; }
            public string UnidadMedida { get; set; }
            public string Categoria { get; set; }
            public bool Activo { get; set; }
        }

        /// <summary>
        /// Only these must appear in the header; absent ones make ImportProductos throw before any
        /// row is read.
        /// </summary>
        private static readonly string[] RequiredColumns = { "Codigo", "Nombre", "PrecioVenta" };
        /// <summary>
        /// This order must match the order in which each writer adds values to a row.
        /// </summary>
        private static readonly string[] AllColumns = { "Codigo", "Nombre", "Descripcion", "PrecioVenta", "Costo", "StockActual", "UnidadMedida", "Categoria", "Activo" };

        public static ImportResult ImportProductos(string filePath)
        {
            var result = new ImportResult();
            var lines = File.ReadAllLines(filePath);
            if (lines.Length == 0)
            {
                result.Errors.Add("El archivo está vacío.");
                return result;
            }

            // Detectar cabecera
            int startIndex = 0;

            // Check for sep=
            if (lines[0].StartsWith("sep="))
            {
                // The header is then expected on the second line.
                startIndex = 1;
            }

            // Catches a file holding nothing but the sep= line.
            if (lines.Length <= startIndex)
            {
                result.Errors.Add("El archivo no contiene datos.");
                return result;
            }

            var headerLine = lines[startIndex];
            var headers = ParseLine(headerLine);
            // Case-insensitive, so "codigo" matches; if a header name repeats, the later position
            // wins.
            var headerMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < headers.Count; i++)
            {
                headerMap[headers[i].Trim()] = i;
            }

            // Validar columnas obligatorias
            var missing = RequiredColumns.Where(c => !headerMap.ContainsKey(c)).ToList();
            if (missing.Any())
            {
                // Unlike row problems, this aborts the whole import with an exception.
                throw new Exception("Faltan columnas obligatorias: " + string.Join(", ", missing));
            }

            for (int i = startIndex + 1; i < lines.Length; i++)
            {
                var line = lines[i];
                // A quoted field may hold line breaks (Escape keeps them): the record goes on
                // until its quotes are balanced.
                while (line.Count(ch => ch == '"') % 2 == 1 && i + 1 < lines.Length) line += "\n" + lines[++i];
                // Blank lines are skipped silently and produce no error.
                if (string.IsNullOrWhiteSpace(line)) continue;

                try
                {
                    var values = ParseLine(line);

                    var dto = new ProductoImportDto();
                    // An exported code ="PROD001" arrives from ParseLine as =PROD001 and is
                    // cleaned to PROD001.
                    dto.Codigo = CleanExcelFormat(GetValue(values, headerMap, "Codigo"));
                    dto.Nombre = GetValue(values, headerMap, "Nombre");
                    // A blank price has no default, so ParseDecimal throws and the row becomes an
                    // error; a blank Nombre is accepted as "".
                    dto.PrecioVenta = ParseDecimal(GetValue(values, headerMap, "PrecioVenta"));

                    // Opcionales
                    dto.Descripcion = GetValue(values, headerMap, "Descripcion", "");
                    dto.Costo = ParseDecimal(GetValue(values, headerMap, "Costo", "0"));
                    dto.StockActual = ParseDecimal(GetValue(values, headerMap, "StockActual", "0"));
                    dto.UnidadMedida = GetValue(values, headerMap, "UnidadMedida", "Unidad");
                    dto.Categoria = GetValue(values, headerMap, "Categoria", "General");
                    dto.Activo = ParseBool(GetValue(values, headerMap, "Activo", "TRUE"));

                    result.Productos.Add(dto);
                }
                catch (Exception ex)
                {
                    // The row number is the 1-based physical line of the record's last line,
                    // counting the sep and header lines, so the first data row after both is
                    // reported as "Fila 3".
                    result.Errors.Add($"Fila {i + 1}: {ex.Message}");
                }
            }
            return result;
        }

        /// <summary>
        /// Quote characters toggle quoted mode, so a semicolon inside quotes stays part of the
        /// field; a doubled quote inside quotes (as Escape writes it) is one quote of the value.
        /// </summary>
        private static List<string> ParseLine(string line)
        {
            var res = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\"')
                {
                    // For example the field "a""b" yields a"b.
                    if (inQuotes && i + 1 < line.Length && line[i + 1] == '\"') { current.Append(c); i++; }
                    else inQuotes = !inQuotes;
                }
                else if (c == ';' && !inQuotes)
                {
                    res.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            // The last field is always added, so "a;" yields two fields, the second empty.
            res.Add(current.ToString());
            return res;
        }

        private static string GetValue(List<string> values, Dictionary<string, int> map, string column, string defaultValue = null)
        {
            // A short row that lacks this column's position is treated like an absent column.
            if (map.ContainsKey(column) && map[column] < values.Count)
            {
                var val = values[map[column]].Trim();
                // Remove quotes if present at ends
                if (val.StartsWith("\"") && val.EndsWith("\"")) val = val.Substring(1, val.Length - 2);

                // Blank values fall back to the default only when one is given; without one the
                // blank text is returned.
                if (string.IsNullOrWhiteSpace(val) && defaultValue != null) return defaultValue;
                return val;
            }
            if (defaultValue != null) return defaultValue;
            // Inside ImportProductos this is caught and recorded as a row error.
            throw new Exception($"Columna {column} no encontrada y no tiene valor por defecto.");
        }

        private static string Escape(string val)
        {
            if (string.IsNullOrEmpty(val)) return "";
            // Fields holding the separator, a quote or a line break are wrapped in quotes with
            // inner quotes doubled, the form ParseLine and the multi-line joining in
            // ImportProductos expect.
            if (val.Contains(Separator) || val.Contains("\"") || val.Contains("\n"))
            {
                return $"\"{val.Replace("\"", "\"\"")}\"";
            }
            return val;
        }

        private static string GetProp(object obj, string propName) => GetPropValue(obj, propName)?.ToString() ?? "";

        /// <summary>
        /// Returns null for a missing property and for any exception thrown by the getter.
        /// </summary>
        private static object GetPropValue(object obj, string propName)
        {
            try
            {
                return obj.GetType().GetProperty(propName)?.GetValue(obj, null);
            }
            catch { return null; }
        }

        private static string FormatDecimal(object val)
        {
            if (val is decimal d) return d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            if (val is double db) return db.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            if (val is float f) return f.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            // A null value is written as "0".
            return val?.ToString() ?? "0";
        }

        private static decimal ParseDecimal(string val)
        {
            // The invariant culture (no thousands separator, so "10,5" is not 105) is tried first,
            // then the current culture. Text that neither can parse is a row error.
            if (decimal.TryParse(val, System.Globalization.NumberStyles.Any & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out decimal res))
                return res;
            if (decimal.TryParse(val, out decimal res2)) // Fallback current culture
                return res2;
            throw new FormatException($"Número inválido: {val}");
        }

        private static bool ParseBool(string val)
        {
            val = val.ToLower().Trim();
            // Any other text, including an empty string, counts as false.
            return val == "true" || val == "1" || val == "si" || val == "yes";
        }

        /// <summary>
        /// Wraps the value as a formula ="value" so spreadsheets keep it as text, with inner quotes
        /// doubled.
        /// </summary>
        private static string FormatForExcel(string val)
        {
            if (string.IsNullOrEmpty(val)) return "";
            // Usar formato de fórmula para forzar texto en Excel: ="valor"
            return $"=\"{val.Replace("\"", "\"\"")}\"";
        }

        private static string CleanExcelFormat(string val)
        {
            if (string.IsNullOrEmpty(val)) return "";
            // Si viene como ="valor", extraer valor
            if (val.StartsWith("=\"") && val.EndsWith("\""))
            {
                // For ="AB" the substring from index 2 of length 2 gives AB, and doubled quotes
                // become single ones.
                return val.Substring(2, val.Length - 3).Replace("\"\"", "\"");
            }
            // ParseLine already drops the quotes, so ="valor" usually arrives as =valor
            if (val.StartsWith("=")) return val.Substring(1);
            // Values without the wrapper are returned as they are.
            return val;
        }
    }
}
