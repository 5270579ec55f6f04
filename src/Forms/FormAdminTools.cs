/*
 * Provides a password-gated maintenance window for the point-of-sale database. The designer places
 * a login panel and a hidden, disabled tools panel at the same spot, and a correct password swaps
 * them. Each tool handler asks for confirmation, opens its own AppDbContext and then either runs
 * raw SQL deletes and updates or inserts entities, on whichever provider the saved local config
 * names. Handlers that change the provider or the connection save the config through
 * LocalConfigService, start a new copy of the executable and exit this one. The SQLite-to-MySQL
 * migration empties the MySQL tables with foreign key checks off, updates configuration row 1,
 * then copies each remaining table through MigrarTabla, parents first, keeping the source Ids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Core.Entities;
using MySqlConnector;
using System.Data.Common;
using System.Data;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Window whose tools stay out of reach until BtnLogin_Click accepts the password. Every
    /// destructive handler below relies on that gate plus its own confirmation prompt.
    /// </summary>
    public class FormAdminTools : Form
    {
        /// <summary>
        /// Designer container. InitializeComponent never assigns it, so it stays null and Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblTitulo;
        /// <summary>
        /// panelPassword and panelTools both sit at (12, 50). Only one of them is visible at a
        /// time, and BtnLogin_Click does the switch.
        /// </summary>
        private Panel panelPassword;
        private TextBox txtPassword;
        private Label lblPassword;
        private Button btnLogin;
        private Panel panelTools;
        private Button btnLimpiarVentas;
        private Button btnLimpiarProductos;
        private Button btnLimpiarClientes;
        private Button btnLimpiarProveedores;
        private Button btnLimpiarCategorias;
        private Button btnLimpiarTodo;
        private Button btnGenerarIdentificacion;
        private Button btnMigrarMySQL;

        /// <summary>
        /// Wires the designer buttons to their handlers, then appends three more buttons in code.
        /// Their positions have to continue the designer layout: the last designer button starts at
        /// y = 322 and is 40 high, so it ends at 362, and each added button is 40 high with a
        /// 4-pixel gap after the previous one.
        /// </summary>
        public FormAdminTools()
        {
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
            // Handlers are attached only after InitializeComponent, because the button fields are
            // null until it creates them.
            btnLogin.Click += BtnLogin_Click;
            btnLimpiarVentas.Click += BtnLimpiarVentas_Click;
            btnLimpiarProductos.Click += BtnLimpiarProductos_Click;
            btnLimpiarClientes.Click += BtnLimpiarClientes_Click;
            btnLimpiarProveedores.Click += BtnLimpiarProveedores_Click;
            btnLimpiarCategorias.Click += BtnLimpiarCategorias_Click;
            btnLimpiarTodo.Click += BtnLimpiarTodo_Click;
            btnGenerarIdentificacion.Click += BtnGenerarIdentificacion_Click;
            btnMigrarMySQL.Click += BtnMigrarMySQL_Click;

            // Placed at y = 368, six pixels below the last designer button, which ends at 362. The
            // next two added buttons follow at 412 and 456.
            Button btnConfigRed = new Button
            {
                Text = "CONFIGURAR RED / MULTI-CAJA",
                Size = new Size(250, 40),
                Location = new Point(3, 368), // Se acomoda por debajo del último botón
                BackColor = Color.DarkOrange,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnConfigRed.Click += (s, e) =>
            {
                using (var configForm = new FormConfiguracionInicial())
                {
                    // Only an OK result from the setup dialog triggers the restart. Cancelling
                    // leaves the running connection as it was, and using disposes the dialog in
                    // both cases.
                    if (configForm.ShowDialog() == DialogResult.OK)
                    {
                        MessageBox.Show("Debe reiniciar la aplicación para aplicar los cambios de conexión.", "Reinicio Requerido", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The new process is launched before this one ends, so it starts with
                        // whatever the dialog saved. Environment.Exit(0) ends the process at once,
                        // so nothing after it in the handler runs.
                        System.Diagnostics.Process.Start(Application.ExecutablePath);
                        Environment.Exit(0);
                    }
                }
            };
            panelTools.Controls.Add(btnConfigRed);
            
            // The saved config is read once, at construction, only to label and colour the toggle.
            // With "MySQL" saved, the button reads CAMBIAR A SQLITE LOCAL in steel blue; any other
            // provider value reads CAMBIAR A MYSQL SERVIDOR in green.
            var localConfigSvc = new Services.LocalConfigService();
            var lc = localConfigSvc.LoadConfig();
            string toggleText = lc.DatabaseProvider == "MySQL" ? "SQLite Local" : "MySQL Servidor";
            Color toggleColor = lc.DatabaseProvider == "MySQL" ? Color.SteelBlue : Color.MediumSeaGreen;
            
            Button btnToggleDb = new Button
            {
                Text = "CAMBIAR A " + toggleText.ToUpper(),
                Size = new Size(250, 40),
                Location = new Point(3, 412),
                BackColor = toggleColor,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            // BtnToggleDb_Click reloads the config itself instead of relying on this label, so the
            // action follows the provider that is saved at click time.
            btnToggleDb.Click += BtnToggleDb_Click;
            panelTools.Controls.Add(btnToggleDb);

            // Botón: Importar Catálogo de Productos
            Button btnImportarCatalogo = new Button
            {
                Text = "📦 IMPORTAR CATÁLOGO DE PRODUCTOS",
                Size = new Size(250, 40),
                Location = new Point(3, 456),
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnImportarCatalogo.Click += BtnImportarCatalogo_Click;
            panelTools.Controls.Add(btnImportarCatalogo);
            // Ajustar tamaño del panel y formulario para el nuevo botón
            panelTools.Height = 508;
            // The panel height of 508 leaves 12 pixels under the last added button (456 + 40 =
            // 496). The panel starts at y = 50 and ends at 558, so the form grows to 590 to keep
            // it inside the window.
            this.Height = 590;

            // KeyDown handlers
            txtPassword.KeyDown += (s, e) => 
            {
                // Pressing Enter in the password box runs the same check as the Entrar button, so
                // keyboard users never need to click.
                if (e.KeyCode == Keys.Enter)
                {
                    // BtnLogin_Click never reads its sender or event arguments, which is why
                    // passing null for both is accepted here.
                    BtnLogin_Click(null, null);
                }
            };
        }

        /// <summary>
        /// Imports the bundled catalog into SQLite only. It checks the saved provider, then checks
        /// that the catalog file exists, then asks for a Yes before handing the path to
        /// ImportarCatalogoProductos and reporting the count it returns.
        /// </summary>
        private void BtnImportarCatalogo_Click(object sender, EventArgs e)
        {
            var localConfig = new Services.LocalConfigService();
            var cfg = localConfig.LoadConfig();
            // The comparison is ordinal and case-sensitive. Any value other than exactly "SQLite"
            // stops here.
            if (cfg.DatabaseProvider != "SQLite")
            {
                MessageBox.Show("Esta función importa el catálogo a la base de datos SQLite (Local).\nCambie la conexión a SQLite para usar esta opción.", "Solo disponible en SQLite", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // AppContext.BaseDirectory is the folder the application was loaded from. The catalog
            // is therefore expected under Resources in that folder, whatever the current working
            // directory is.
            string appPath = AppContext.BaseDirectory;
            string sqlPath = Path.Combine(appPath, "Resources", "productos.sql");
            
            if (!File.Exists(sqlPath))
            {
                MessageBox.Show("No se encontró el archivo de catálogo (Resources/productos.sql).", "Archivo no encontrado", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var confirm = MessageBox.Show(
                "¿Desea importar el catálogo de productos de ejemplo?\n\n" +
                "• Se importarán ~362 productos con sus códigos de barra.\n" +
                "• Los productos ya existentes (mismo código) NO serán sobreescritos.\n" +
                "• Los precios estarán en $0 para que los configure usted.",
                "Importar Catálogo de Productos", 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question);

            // A No answer returns before any database work starts.
            if (confirm != DialogResult.Yes) return;

            try
            {
                // The wait cursor is restored in finally, whether the import succeeds or throws.
                // Any exception, such as a number that fails to parse, ends up as one error
                // message. Products already saved by earlier batches of 50 stay in the database.
                Cursor.Current = Cursors.WaitCursor;
                int importados = ImportarCatalogoProductos(sqlPath);
                MessageBox.Show($"✅ Importación completada.\n{importados} productos importados correctamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al importar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads the catalog SQL as text and pulls parenthesised value tuples out of it with a
        /// regex instead of executing the script. Each match becomes a new Producto, codes already
        /// in the database or already taken earlier in the file are skipped, and the method returns
        /// how many products it added.
        /// </summary>
        private int ImportarCatalogoProductos(string sqlPath)
        {
            // Leer el SQL y extraer datos con regex
            var sqlContent = File.ReadAllText(sqlPath, System.Text.Encoding.UTF8);
            
            // Extraer cada fila de VALUES: (Id, 'Codigo', 'Nombre', 'Descripcion', PrecioVenta, Costo, StockActual, 'UnidadMedida', EsFraccionable, StockMinimo, CategoriaId, Activo, PrecioOferta, OfertaActiva, TieneVariantes, CantidadPromocion, 'TipoPromocion', DatoPromocion, ProveedorId, CategoriaFiscalId, OriginalListPriceId)
            var regex = new System.Text.RegularExpressions.Regex(
                @"\((\d+),\s*'((?:[^']|'')*)',\s*'((?:[^']|'')*)',\s*'((?:[^']|'')*)',\s*([\d.]+),\s*([\d.]+|NULL),\s*([\d.]+),\s*'((?:[^']|'')*)',\s*(\d+),\s*([\d.]+),\s*(NULL|[^,]+),\s*(\d+),\s*([\d.]+),\s*(\d+),\s*(\d+),\s*([\d.]+),\s*'((?:[^']|'')*)',\s*([\d.]+),\s*([\d]+|NULL),\s*([\d]+|NULL)\)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            
            // Each tuple needs exactly the 20 captured fields in the order the pattern gives.
            // Quoted fields may contain doubled quotes, numbers allow only digits and dots, and
            // IgnoreCase matters only for the NULL literals. A tuple of any other shape, for
            // example one with a negative number or NULL where the pattern has no NULL branch,
            // simply produces no match and is passed over without error.
            var matches = regex.Matches(sqlContent);
            // count only grows for products that are actually added. It serves both as the batch
            // trigger and as the total that is returned.
            int count = 0;

            // A single context collects every added product until it is saved. existingCodes is
            // filled once with every current Codigo and uses the default comparer, so the check is
            // case-sensitive: "abc" and "ABC" count as different codes.
            using var db = new AppDbContext();
            // Obtener códigos existentes para evitar duplicados
            var existingCodes = db.Productos.Select(p => p.Codigo).ToHashSet();

            foreach (System.Text.RegularExpressions.Match m in matches)
            {
                // Doubled single quotes are SQL escapes, so a field written as 'Don''s' is stored
                // as Don's.
                var codigo = m.Groups[2].Value.Replace("''", "'");
                if (existingCodes.Contains(codigo)) continue; // Saltar duplicados

                // Numbers are parsed with the invariant culture, so 12.50 reads as twelve and a
                // half even where the machine's culture uses a comma as the decimal separator. A
                // flag field is true only when it is exactly 1. Costo becomes null when the tuple
                // holds NULL there, in any letter case.
                var prod = new PrivaNo.Core.Entities.Producto
                {
                    Codigo = codigo,
                    Nombre = m.Groups[3].Value.Replace("''", "'"),
                    Descripcion = m.Groups[4].Value.Replace("''", "'"),
                    PrecioVenta = decimal.Parse(m.Groups[5].Value, System.Globalization.CultureInfo.InvariantCulture),
                    Costo = !m.Groups[6].Value.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? decimal.Parse(m.Groups[6].Value, System.Globalization.CultureInfo.InvariantCulture) : null,
                    StockActual = decimal.Parse(m.Groups[7].Value, System.Globalization.CultureInfo.InvariantCulture),
                    UnidadMedida = m.Groups[8].Value,
                    EsFraccionable = m.Groups[9].Value == "1",
                    StockMinimo = decimal.Parse(m.Groups[10].Value, System.Globalization.CultureInfo.InvariantCulture),
                    Activo = m.Groups[12].Value == "1",
                    PrecioOferta = decimal.Parse(m.Groups[13].Value, System.Globalization.CultureInfo.InvariantCulture),
                    OfertaActiva = m.Groups[14].Value == "1",
                    TieneVariantes = m.Groups[15].Value == "1",
                    CantidadPromocion = decimal.Parse(m.Groups[16].Value, System.Globalization.CultureInfo.InvariantCulture),
                    TipoPromocion = m.Groups[17].Value,
                    DatoPromocion = decimal.Parse(m.Groups[18].Value, System.Globalization.CultureInfo.InvariantCulture)
                };

                db.Productos.Add(prod);
                // The code joins the set as soon as its product is queued. A later tuple with the
                // same code in the same file is then skipped too, so the first occurrence wins.
                existingCodes.Add(codigo);
                count++;

                // Guardar en lotes de 50 para no consumir demasiada memoria
                if (count % 50 == 0)
                {
                    // With 120 new tuples, for example, SaveChanges runs at counts 50 and 100, and
                    // the call after the loop writes the remaining 20. If no tuple was new, that
                    // final call has nothing to write and 0 is returned.
                    db.SaveChanges();
                }
            }

            // Guardar los restantes
            db.SaveChanges();
            return count;
        }

        /// <summary>
        /// Accepts the text only when it equals one of two fixed values, compared exactly and
        /// case-sensitively. On success it hides the login panel and both shows and enables
        /// panelTools, which the designer creates hidden and disabled. On failure it clears the box
        /// and puts the caret back for another try.
        /// </summary>
        private void BtnLogin_Click(object? sender, EventArgs? e)
        {
            if (txtPassword.Text == "<ADMIN_TOOLS_PASSWORD>" || txtPassword.Text == "<ADMIN_TOOLS_MASTER_KEY>")
            {
                panelPassword.Visible = false;
                panelTools.Visible = true;
                panelTools.Enabled = true;
            }
            else
            {
                MessageBox.Show("Contraseña incorrecta.");
                txtPassword.Clear();
                txtPassword.Focus();
            }
        }

        /// <summary>
        /// Switches the saved provider between SQLite and MySQL, then restarts. Going to MySQL
        /// needs a previously stored LastMysqlConnectionString. Going to SQLite first copies the
        /// current connection string into LastMysqlConnectionString, so that a later switch back
        /// can restore it.
        /// </summary>
        private void BtnToggleDb_Click(object? sender, EventArgs? e)
        {
            var localConfig = new Services.LocalConfigService();
            var cfg = localConfig.LoadConfig();
            
            // Any saved provider other than exactly "SQLite" takes the else branch and is treated
            // as MySQL.
            if (cfg.DatabaseProvider == "SQLite")
            {
                // With no stored MySQL string there is nothing to switch to. The method stops and
                // points the user to the network setup.
                if (string.IsNullOrWhiteSpace(cfg.LastMysqlConnectionString))
                {
                    MessageBox.Show("No hay una conexión a Servidor MySQL guardada. Por favor, realice la Configuración de Red por primera vez.", "Atención", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                
                if (MessageBox.Show("¿Está seguro que desea reconectar al Servidor MySQL guardado?", "Cambiar de Motor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    cfg.DatabaseProvider = "MySQL";
                    cfg.ConnectionString = cfg.LastMysqlConnectionString;
                    // The config is saved before the restart so that the new process starts on the
                    // chosen provider.
                    localConfig.SaveConfig(cfg);
                    MessageBox.Show("Configuración cambiada a MySQL. La aplicación se reiniciará ahora.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    System.Diagnostics.Process.Start(Application.ExecutablePath);
                    Environment.Exit(0);
                }
            }
            else
            {
                if (MessageBox.Show("¿Está seguro que desea volver a la base de datos Monopuesto (SQLite)? Sus credenciales MySQL se guardarán.", "Cambiar de Motor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The current MySQL string is kept before it is overwritten. This is the value
                    // the SQLite branch above later checks for and restores.
                    cfg.LastMysqlConnectionString = cfg.ConnectionString;
                    cfg.DatabaseProvider = "SQLite";
                    // The SQLite connection is set to a fixed file name. No path is stored with
                    // it.
                    cfg.ConnectionString = "Data Source=PrivaNo_v3.db";
                    localConfig.SaveConfig(cfg);
                    MessageBox.Show("Configuración cambiada a SQLite Monopuesto. La aplicación se reiniciará ahora.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    System.Diagnostics.Process.Start(Application.ExecutablePath);
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Deletes every sale, every detail line and every cash movement, then restarts ticket
        /// numbering. The raw DELETE statements run as soon as they are called. The SaveChanges at
        /// the end writes only the tracked change to UltimoNumeroTicket on the row FirstOrDefault
        /// returned.
        /// </summary>
        private void BtnLimpiarVentas_Click(object? sender, EventArgs? e)
        {
            if (MessageBox.Show("¿ESTÁ SEGURO? Se borrarán TODAS las ventas, detalles y movimientos de caja.\nSe reiniciará el número de ticket.", "⚠️ PELIGRO", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
            
            try
            {
                using (var db = new AppDbContext())
                {
                    // Orden explícito para evitar violaciones de clave foránea
                    // Primero: Detalles (hijos de Ventas)
                    db.Database.ExecuteSqlRaw("DELETE FROM VentaDetalles");
                    
                    // Segundo: Movimientos de Caja (hijos de Ventas en algunos casos)
                    db.Database.ExecuteSqlRaw("DELETE FROM CajaMovimientos");
                    
                    // Tercero: Ventas
                    db.Database.ExecuteSqlRaw("DELETE FROM Ventas");
                    
                    // Resetear secuencias individualmente
                    var cfg = db.Configuraciones.FirstOrDefault();
                    // When no configuration row exists, numbering is left as it is and the
                    // sequence reset below still runs.
                    if (cfg != null) cfg.UltimoNumeroTicket = 0;

                    // These statements target SQLite's sequence table, so the next id in each
                    // table starts again at 1. MySQL has no such table.
                    if (db.Database.IsSqlite())
                    {
                        // On MySQL this block is skipped, so ids there keep counting from the
                        // server's own auto-increment counter even though the tables are now
                        // empty.
                        db.Database.ExecuteSqlRaw("UPDATE sqlite_sequence SET seq = 0 WHERE name = 'Ventas'");
                        db.Database.ExecuteSqlRaw("UPDATE sqlite_sequence SET seq = 0 WHERE name = 'VentaDetalles'");
                        db.Database.ExecuteSqlRaw("UPDATE sqlite_sequence SET seq = 0 WHERE name = 'CajaMovimientos'");
                    }
                    
                    db.SaveChanges();
                    MessageBox.Show("Ventas y caja limpiadas correctamente.");
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        /// <summary>
        /// Removing products also deletes every sale detail line, because those rows are removed
        /// outright rather than filtered by product. The Ventas rows themselves stay, and on SQLite
        /// the product id sequence is restarted.
        /// </summary>
        private void BtnLimpiarProductos_Click(object? sender, EventArgs? e)
        {
             if (MessageBox.Show("¿Borrar TODOS los productos?", "⚠️ PELIGRO", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
             try
            {
                using (var db = new AppDbContext())
                {
                    // Primero eliminar detalles de venta asociados a productos
                    db.Database.ExecuteSqlRaw("DELETE FROM VentaDetalles");
                    
                    // Eliminar productos
                    db.Database.ExecuteSqlRaw("DELETE FROM Productos");
                    if (db.Database.IsSqlite()) db.Database.ExecuteSqlRaw("UPDATE sqlite_sequence SET seq = 0 WHERE name = 'Productos'");
                    
                    db.SaveChanges();
                    MessageBox.Show("Productos eliminados.");
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        /// <summary>
        /// Keeps the client with Id 1 and removes all others. Sales that point at a removed client
        /// are moved to client 1 first, so the sales survive, while those clients' account
        /// movements are deleted rather than reassigned. Sales with a null ClienteId do not match
        /// ClienteId &gt; 1 and stay as they are.
        /// </summary>
        private void BtnLimpiarClientes_Click(object? sender, EventArgs? e)
        {
             if (MessageBox.Show("¿Borrar TODOS los clientes (excepto Consumidor Final)?", "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
             try
            {
                using (var db = new AppDbContext())
                {
                    // Reasignar ventas a Consumidor Final (1) para evitar borrar facturación
                    db.Database.ExecuteSqlRaw("UPDATE Ventas SET ClienteId = 1 WHERE ClienteId > 1");
                    // Borrar movimientos de cuenta cte asociados a estos clientes
                    db.Database.ExecuteSqlRaw("DELETE FROM MovimientosCuenta WHERE ClienteId > 1");
                    
                    // Eliminar clientes
                    db.Database.ExecuteSqlRaw("DELETE FROM Clientes WHERE Id > 1");
                    
                    db.SaveChanges();
                    MessageBox.Show("Clientes eliminados (y ventas reasignadas a Consumidor Final).");
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }
        
        /// <summary>
        /// Any error while re-pointing products to supplier 1 is swallowed, so the delete below is
        /// still attempted. An error from the delete itself still reaches the outer catch and is
        /// shown.
        /// </summary>
        private void BtnLimpiarProveedores_Click(object? sender, EventArgs? e)
        {
             if (MessageBox.Show("¿Borrar TODOS los proveedores (excepto General)?", "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
             try
            {
                using (var db = new AppDbContext())
                {
                    try { db.Database.ExecuteSqlRaw("UPDATE Productos SET ProveedorId = 1 WHERE ProveedorId > 1"); } catch { } // Reset a General
                    db.Database.ExecuteSqlRaw("DELETE FROM Proveedores WHERE Id > 1");
                    
                    db.SaveChanges();
                    MessageBox.Show("Proveedores eliminados.");
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        /// <summary>
        /// Products are moved to category 1 before the delete, so none is left pointing at a
        /// removed category. Products with a null CategoriaId are not touched.
        /// </summary>
        private void BtnLimpiarCategorias_Click(object? sender, EventArgs? e)
        {
             if (MessageBox.Show("¿Borrar TODAS las categorías (excepto General)?", "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return;
             try
            {
                using (var db = new AppDbContext())
                {
                    // Reasignar productos a Categoría General (1) para evitar borrar catálogo
                    db.Database.ExecuteSqlRaw("UPDATE Productos SET CategoriaId = 1 WHERE CategoriaId > 1");
                    
                    // Eliminar categorías
                    db.Database.ExecuteSqlRaw("DELETE FROM Categorias WHERE Id > 1");
                    
                    db.SaveChanges();
                    MessageBox.Show("Categorías eliminadas.");
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        /// <summary>
        /// Resets the database to its starting state. Both prompts must be accepted (Yes, then OK)
        /// before any change is made. Deletion runs children first, then parents, and keeps row 1
        /// in Clientes, Proveedores, Categorias and Usuarios, and in Configuraciones, which is
        /// rewritten instead of deleted.
        /// </summary>
        private void BtnLimpiarTodo_Click(object? sender, EventArgs? e)
        {
            if (MessageBox.Show("¿RESET DE FÁBRICA COMPLETO?\n\nSe borrará TODO y quedará:\n• Usuario: admin\n• Cliente: Consumidor Final\n• Categoría: General\n• Proveedor: Proveedor General\n• Configuración: Mi Negocio\n\n¡ESTA ACCIÓN NO SE PUEDE DESHACER!", "⚠️ PELIGRO EXTREMO", MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes) return;
            if (MessageBox.Show("¿Está ABSOLUTAMENTE seguro?\n\nEscriba 'RESET' para confirmar.", "Última Confirmación", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) return;

            try
            {
                using (var db = new AppDbContext())
                {
                    // ORDEN DE ELIMINACIÓN: primero hijos, luego padres
                    
                    // 1. Eliminar detalles de venta (hijos de Ventas)
                    db.Database.ExecuteSqlRaw("DELETE FROM VentaDetalles");
                    
                    // 2. Eliminar movimientos de caja (puede tener FK a Ventas y CajaSesiones)
                    db.Database.ExecuteSqlRaw("DELETE FROM CajaMovimientos");
                    
                    // 3. Eliminar movimientos de cuenta corriente
                    db.Database.ExecuteSqlRaw("DELETE FROM MovimientosCuenta");
                    
                    // 4. Eliminar ventas
                    db.Database.ExecuteSqlRaw("DELETE FROM Ventas");
                    
                    // 5. Eliminar sesiones de caja
                    db.Database.ExecuteSqlRaw("DELETE FROM CajaSesiones");
                    
                    // 6. Eliminar productos
                    db.Database.ExecuteSqlRaw("DELETE FROM Productos");
                    
                    // 7. Eliminar clientes (excepto ID 1 - Consumidor Final)
                    db.Database.ExecuteSqlRaw("DELETE FROM Clientes WHERE Id > 1");
                    
                    // 8. Eliminar proveedores (excepto ID 1 - General)
                    db.Database.ExecuteSqlRaw("DELETE FROM Proveedores WHERE Id > 1");
                    
                    // 9. Eliminar categorías (excepto ID 1 - General)
                    db.Database.ExecuteSqlRaw("DELETE FROM Categorias WHERE Id > 1");
                    
                    // 10. Eliminar usuarios (excepto ID 1 - admin, que vuelve a admin / admin123)
                    db.Database.ExecuteSqlRaw("DELETE FROM Usuarios WHERE Id > 1");
                    // The new hash goes in as {0}, which EF Core sends as a database parameter
                    // rather than pasting it into the SQL text. The user row keeps Id 1 and is
                    // rewritten in place.
                    db.Database.ExecuteSqlRaw("UPDATE Usuarios SET Username = 'admin', PasswordHash = {0}, Rol = 'Admin', Activo = 1 WHERE Id = 1", Services.AuthService.HashPassword("admin123"));
                    
                    // 11. Resetear configuración global
                    db.Database.ExecuteSqlRaw(@"
                        UPDATE Configuraciones SET 
                            NombreNegocio = 'Mi Negocio',
                            Direccion = NULL,
                            Cuit = NULL,
                            Telefono = NULL,
                            UltimoNumeroTicket = 0,
                            AnchoTicket = 58,
                            ImpresoraActiva = 1,
                            ImprimirDesgloseRecargo = 1,
                            AfipAccessToken = NULL,
                            AfipIsProduction = 0,
                            AfipPuntoVenta = 1,
                            PorcentajeRecargoTarjeta = 10,
                            PorcentajeRecargoDebito = 0,
                            PorcentajeRecargoQR = 0,
                            MPAccessTokenTest = NULL,
                            MPAccessTokenProd = NULL,
                            MPIsProduction = 0,
                            MPSucursalId = NULL,
                            MpUserId = NULL,
                            MpPosId = NULL,
                            MpModoQrFijo = 0,
                            PorcentajeGanancia = 30,
                            AutoCalcularPrecioVenta = 1,
                            BackupActivo = 0,
                            BackupDiaSemana = 0,
                            UltimoBackup = NULL
                        WHERE Id = 1");
                    
                    // 12. Resetear auto-incrementos (excepto Usuarios que necesita ID 1), en SQLite
                    if (db.Database.IsSqlite())
                    {
                        // Emptying sqlite_sequence and then inserting seq = 1 for each table that
                        // keeps row 1 makes the next AUTOINCREMENT id 2 in those tables, so a new
                        // row cannot clash with the kept one. Tables left without an entry are now
                        // empty and start again at 1.
                        db.Database.ExecuteSqlRaw("DELETE FROM sqlite_sequence");
                        // Restaurar secuencias mínimas para que los siguientes IDs sean correctos
                        db.Database.ExecuteSqlRaw("INSERT INTO sqlite_sequence (name, seq) VALUES ('Clientes', 1)");
                        db.Database.ExecuteSqlRaw("INSERT INTO sqlite_sequence (name, seq) VALUES ('Proveedores', 1)");
                        db.Database.ExecuteSqlRaw("INSERT INTO sqlite_sequence (name, seq) VALUES ('Categorias', 1)");
                        db.Database.ExecuteSqlRaw("INSERT INTO sqlite_sequence (name, seq) VALUES ('Usuarios', 1)");
                        db.Database.ExecuteSqlRaw("INSERT INTO sqlite_sequence (name, seq) VALUES ('Configuraciones', 1)");
                    }
                    
                    // Every step ran as raw SQL, and no entity is tracked in this handler, so this
                    // SaveChanges has nothing to write.
                    db.SaveChanges();
                    // Step 10 set the user row with Id 1 back to these credentials.
                    MessageBox.Show("✅ Sistema reseteado a fábrica exitosamente.\n\nUsuario: admin\nContraseña: admin123", "Reset Completado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error durante el reset: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes a plain-text ticket to the desktop with the hardware id from LicenseService and
        /// the business name, for handing over at registration. The database read is optional: if
        /// it throws or the name is empty, the name stays PRIVANO and the file is still written.
        /// </summary>
        private void BtnGenerarIdentificacion_Click(object? sender, EventArgs? e)
        {
            try 
            {
                var licenseService = new Services.LicenseService();
                string hardwareId = licenseService.GetHardwareId();
                
                // Obtener nombre del negocio si existe config
                string nombreNegocio = "PRIVANO";
                try
                {
                    using var db = new AppDbContext();
                    var cfg = db.Configuraciones.FirstOrDefault();
                    if (cfg != null && !string.IsNullOrEmpty(cfg.NombreNegocio)) 
                        nombreNegocio = cfg.NombreNegocio;
                }
                catch { }

                // Local time in day/month/year order with a 24-hour clock.
                string fecha = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                
                // Contenido del Ticket
                string contenido = $"========================================\n" +
                                   $"   PRIVANO - IDENTIFICACIÓN DB\n" +
                                   $"========================================\n\n" +
                                   $"FECHA: {fecha}\n" +
                                   $"NEGOCIO: {nombreNegocio}\n\n" +
                                   $"HARDWARE ID (Identificador Único):\n" +
                                   $"{hardwareId}\n\n" +
                                   $"========================================\n" +
                                   $"Entregue este archivo a su proveedor\n" +
                                   $"para registrar su base de datos.\n" +
                                   $"========================================";

                // Guardar en Escritorio
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                Directory.CreateDirectory(desktop); // Under Mono the Desktop folder may not exist yet
                // Hyphens are stripped from the hardware id for the file name, so an id such as
                // AB-12-CD gives a name ending in _AB12CD.txt. Generating again on the same
                // machine overwrites that file, because File.WriteAllText replaces existing
                // content.
                string fileName = $"Nexus_Ticket_ID_{hardwareId.Replace("-","")}.txt";
                string filePath = Path.Combine(desktop, fileName);
                
                File.WriteAllText(filePath, contenido);
                
                MessageBox.Show($"Ticket de identificación generado correctamente en el Escritorio:\n\n{fileName}", "Ticket Generado", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al generar ticket: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies an older SQLite database into the MySQL database the current context points at.
        /// It refuses unless the saved provider is MySQL, locates the source file and asks for
        /// confirmation. Then, on one open connection, it empties the MySQL tables, updates
        /// configuration row 1 and migrates the remaining tables in a fixed order with their
        /// original Ids.
        /// </summary>
        private void BtnMigrarMySQL_Click(object? sender, EventArgs? e)
        {
            var localConfig = new Services.LocalConfigService();
            var cfg = localConfig.LoadConfig();
            
            if (cfg.DatabaseProvider != "MySQL")
            {
                MessageBox.Show("Esta herramienta es para importar datos HACIA MySQL.\nPrimero configure el sistema en modo MySQL (Multicaja) desde la configuración inicial.", "Modo Incorrecto", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The SQLite file is looked for in LocalApplicationData\PrivaNo, then next to the
            // executable, and only then does the user pick it. Cancelling the picker aborts the
            // migration before anything is touched.
            string sqlitePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo"), "PrivaNo_v3.db");
            if (!File.Exists(sqlitePath))
            {
                sqlitePath = Path.Combine(Application.StartupPath, "PrivaNo_v3.db");
                if (!File.Exists(sqlitePath))
                {
                    using OpenFileDialog ofd = new OpenFileDialog { Title = "Seleccione la base de datos SQLite antigua", Filter = "SQLite Database|*.db" };
                    if (ofd.ShowDialog() == DialogResult.OK) sqlitePath = ofd.FileName;
                    else return;
                }
            }

            if (MessageBox.Show("Se importarán los datos desde SQLite a la base de datos MySQL actual.\n\nSE RECOMIENDA QUE LA BASE DE DATOS MYSQL ESTÉ VACÍA.\n\n¿Continuar?", "Confirmar Migración", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes) return;

            // From here on, any exception, including one rethrown by MigrarTabla, lands in the
            // single catch below. The cursor is restored in finally either way.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (var destContext = new AppDbContext())
                {
                    // EnsureCreated creates the database and schema when they are missing and
                    // leaves an existing schema as it is, so the DELETEs below find their tables
                    // in both cases.
                    destContext.Database.EnsureCreated();
                    // One session for every step: SET FOREIGN_KEY_CHECKS lasts only as long as it.
                    destContext.Database.OpenConnection();

                    using (var sqliteConn = new SqliteConnection($"Data Source={sqlitePath}"))
                    {
                        // The source is read through a separate raw SQLite connection, not through
                        // EF, so its schema need not match the current model. Columns that may be
                        // missing in older files are guarded field by field with HasColumn.
                        sqliteConn.Open();

                        // MySQL/MariaDB:  Las tablas se borran antes de migrar
                        destContext.Database.ExecuteSqlRaw("SET FOREIGN_KEY_CHECKS=0");
                        
                        // 1. Borrar MySQL en orden estricto (hijos primero, padres después)
                        destContext.Database.ExecuteSqlRaw("DELETE FROM VentaDetalles");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM CajaMovimientos");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM MovimientosCuenta");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Ventas");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM CajaSesiones");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Productos");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Clientes");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Proveedores");
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Categorias");
                        // Every user row is deleted, including Id 1, so after migration the only
                        // logins are the ones copied from SQLite. Configuraciones is not emptied;
                        // it is updated in place below.
                        destContext.Database.ExecuteSqlRaw("DELETE FROM Usuarios");

                        // 2. Migrar Configuraciones
                        using (var cmd = new SqliteCommand("SELECT * FROM Configuraciones WHERE Id = 1", sqliteConn))
                        using (var reader = cmd.ExecuteReader())
                        {
                            // Only the source row with Id 1 is read. If the source has no such
                            // row, the MySQL configuration is left untouched.
                            if (reader.Read())
                            {
                                // Destination row 1 is updated when present and created with Id 1
                                // otherwise. Each field keeps its destination value when HasColumn
                                // is false or the source holds NULL, so an older file with fewer
                                // columns still migrates.
                                var cfgNuevo = destContext.Configuraciones.FirstOrDefault(c => c.Id == 1);
                                if (cfgNuevo == null)
                                {
                                    cfgNuevo = new Core.Entities.Configuracion { Id = 1 };
                                    destContext.Configuraciones.Add(cfgNuevo);
                                }
                                
                                cfgNuevo.NombreNegocio = reader.HasColumn("NombreNegocio") && reader["NombreNegocio"] != DBNull.Value ? reader["NombreNegocio"].ToString() : cfgNuevo.NombreNegocio;
                                cfgNuevo.Direccion = reader.HasColumn("Direccion") && reader["Direccion"] != DBNull.Value ? reader["Direccion"].ToString() : cfgNuevo.Direccion;
                                cfgNuevo.Cuit = reader.HasColumn("Cuit") && reader["Cuit"] != DBNull.Value ? reader["Cuit"].ToString() : cfgNuevo.Cuit;
                                cfgNuevo.Telefono = reader.HasColumn("Telefono") && reader["Telefono"] != DBNull.Value ? reader["Telefono"].ToString() : cfgNuevo.Telefono;
                                cfgNuevo.UltimoNumeroTicket = (reader.HasColumn("UltimoNumeroTicket") && reader["UltimoNumeroTicket"] != DBNull.Value) ? Convert.ToInt32(reader["UltimoNumeroTicket"]) : cfgNuevo.UltimoNumeroTicket;
                                cfgNuevo.AnchoTicket = (reader.HasColumn("AnchoTicket") && reader["AnchoTicket"] != DBNull.Value) ? Convert.ToInt32(reader["AnchoTicket"]) : cfgNuevo.AnchoTicket;
                                // Convert.ToBoolean turns the integers SQLite stores into false
                                // for 0 and true for anything else.
                                cfgNuevo.ImpresoraActiva = (reader.HasColumn("ImpresoraActiva") && reader["ImpresoraActiva"] != DBNull.Value) ? Convert.ToBoolean(reader["ImpresoraActiva"]) : cfgNuevo.ImpresoraActiva;
                                cfgNuevo.ImprimirDesgloseRecargo = (reader.HasColumn("ImprimirDesgloseRecargo") && reader["ImprimirDesgloseRecargo"] != DBNull.Value) ? Convert.ToBoolean(reader["ImprimirDesgloseRecargo"]) : cfgNuevo.ImprimirDesgloseRecargo;
                                cfgNuevo.AfipIsProduction = (reader.HasColumn("AfipIsProduction") && reader["AfipIsProduction"] != DBNull.Value) ? Convert.ToBoolean(reader["AfipIsProduction"]) : cfgNuevo.AfipIsProduction;
                                cfgNuevo.AfipPuntoVenta = (reader.HasColumn("AfipPuntoVenta") && reader["AfipPuntoVenta"] != DBNull.Value) ? Convert.ToInt32(reader["AfipPuntoVenta"]) : cfgNuevo.AfipPuntoVenta;
                                cfgNuevo.AfipAccessToken = reader.HasColumn("AfipAccessToken") && reader["AfipAccessToken"] != DBNull.Value ? reader["AfipAccessToken"].ToString() : cfgNuevo.AfipAccessToken;
                                cfgNuevo.PorcentajeRecargoTarjeta = (reader.HasColumn("PorcentajeRecargoTarjeta") && reader["PorcentajeRecargoTarjeta"] != DBNull.Value) ? reader.ToDecimalSafe("PorcentajeRecargoTarjeta") : cfgNuevo.PorcentajeRecargoTarjeta;
                                cfgNuevo.PorcentajeRecargoDebito = (reader.HasColumn("PorcentajeRecargoDebito") && reader["PorcentajeRecargoDebito"] != DBNull.Value) ? reader.ToDecimalSafe("PorcentajeRecargoDebito") : cfgNuevo.PorcentajeRecargoDebito;
                                cfgNuevo.PorcentajeRecargoQR = (reader.HasColumn("PorcentajeRecargoQR") && reader["PorcentajeRecargoQR"] != DBNull.Value) ? reader.ToDecimalSafe("PorcentajeRecargoQR") : cfgNuevo.PorcentajeRecargoQR;
                                cfgNuevo.MPAccessTokenTest = reader.HasColumn("MPAccessTokenTest") && reader["MPAccessTokenTest"] != DBNull.Value ? reader["MPAccessTokenTest"].ToString() : cfgNuevo.MPAccessTokenTest;
                                cfgNuevo.MPAccessTokenProd = reader.HasColumn("MPAccessTokenProd") && reader["MPAccessTokenProd"] != DBNull.Value ? reader["MPAccessTokenProd"].ToString() : cfgNuevo.MPAccessTokenProd;
                                cfgNuevo.MPIsProduction = (reader.HasColumn("MPIsProduction") && reader["MPIsProduction"] != DBNull.Value) ? Convert.ToBoolean(reader["MPIsProduction"]) : cfgNuevo.MPIsProduction;
                                cfgNuevo.MPSucursalId = reader.HasColumn("MPSucursalId") && reader["MPSucursalId"] != DBNull.Value ? reader["MPSucursalId"].ToString() : cfgNuevo.MPSucursalId;
                                cfgNuevo.MpUserId = reader.HasColumn("MpUserId") && reader["MpUserId"] != DBNull.Value ? reader["MpUserId"].ToString() : cfgNuevo.MpUserId;
                                cfgNuevo.MpPosId = reader.HasColumn("MpPosId") && reader["MpPosId"] != DBNull.Value ? reader["MpPosId"].ToString() : cfgNuevo.MpPosId;
                                cfgNuevo.MpModoQrFijo = (reader.HasColumn("MpModoQrFijo") && reader["MpModoQrFijo"] != DBNull.Value) ? Convert.ToBoolean(reader["MpModoQrFijo"]) : cfgNuevo.MpModoQrFijo;
                                cfgNuevo.PorcentajeGanancia = (reader.HasColumn("PorcentajeGanancia") && reader["PorcentajeGanancia"] != DBNull.Value) ? reader.ToDecimalSafe("PorcentajeGanancia") : cfgNuevo.PorcentajeGanancia;
                                cfgNuevo.AutoCalcularPrecioVenta = (reader.HasColumn("AutoCalcularPrecioVenta") && reader["AutoCalcularPrecioVenta"] != DBNull.Value) ? Convert.ToBoolean(reader["AutoCalcularPrecioVenta"]) : cfgNuevo.AutoCalcularPrecioVenta;
                                cfgNuevo.BackupActivo = (reader.HasColumn("BackupActivo") && reader["BackupActivo"] != DBNull.Value) ? Convert.ToBoolean(reader["BackupActivo"]) : cfgNuevo.BackupActivo;
                                
                                // The configuration is saved right away, so it stays written even
                                // if a later table fails. The tables after it go parents before
                                // children: users, categories, suppliers, clients, products,
                                // sessions, cash movements, sales, detail lines and account
                                // movements. Sessions and sales are all assigned to register 1,
                                // and text dates are read with DateTime.Parse under the current
                                // culture.
                                destContext.SaveChanges();
                            }
                        }

                        // ===== MIGRACIÓN DIRECTA POR CAMPOS (Bypassing EF Query Builder) =====
                        
                        // 3. Usuarios
                        MigrarTabla<Core.Entities.Usuario>(sqliteConn, destContext, "Usuarios", r => new Core.Entities.Usuario {
                            Id = Convert.ToInt32(r["Id"]),
                            Username = r["Username"].ToString() ?? "",
                            PasswordHash = r["PasswordHash"].ToString() ?? "",
                            NombreCompleto = r["NombreCompleto"].ToString() ?? "",
                            Rol = r["Rol"].ToString() ?? "",
                            Activo = Convert.ToBoolean(r["Activo"])
                        });
                        
                        // 4. Categorias
                        MigrarTabla<Core.Entities.Categoria>(sqliteConn, destContext, "Categorias", r => new Core.Entities.Categoria {
                            Id = Convert.ToInt32(r["Id"]),
                            Nombre = r["Nombre"].ToString() ?? ""
                        });
                        
                        // 5. Proveedores
                        MigrarTabla<Core.Entities.Proveedor>(sqliteConn, destContext, "Proveedores", r => new Core.Entities.Proveedor {
                            Id = Convert.ToInt32(r["Id"]),
                            Nombre = r["Nombre"].ToString() ?? "",
                            Telefono = r["Telefono"]?.ToString(),
                            Email = r["Email"]?.ToString(),
                            Direccion = r["Direccion"]?.ToString(),
                            CUIT = r["CUIT"]?.ToString(),
                            Observaciones = r["Observaciones"]?.ToString()
                        });
                        
                        // 6. Clientes
                        MigrarTabla<Core.Entities.Cliente>(sqliteConn, destContext, "Clientes", r => new Core.Entities.Cliente {
                            Id = Convert.ToInt32(r["Id"]),
                            Nombre = r["Nombre"].ToString() ?? "",
                            Documento = r["Documento"]?.ToString(),
                            Direccion = r["Direccion"]?.ToString(),
                            Telefono = r["Telefono"]?.ToString(),
                            Email = r["Email"]?.ToString(),
                            TipoResponsabilidad = r["TipoResponsabilidad"].ToString() ?? "ConsumidorFinal",
                            Activo = r.HasColumn("Activo") && r["Activo"] != DBNull.Value ? Convert.ToBoolean(r["Activo"]) : true,
                            LimiteCredito = r.HasColumn("LimiteCredito") && r["LimiteCredito"] != DBNull.Value ? Convert.ToDecimal(r["LimiteCredito"]) : 0m
                        });
                        
                        // 7. Productos
                        var seenCodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                        // Codes are compared after trimming and without regard to case, and every
                        // repeat gets a numbered suffix, so each migrated product ends up with a
                        // distinct code.
                        MigrarTabla<Core.Entities.Producto>(sqliteConn, destContext, "Productos", r => {
                            var origCode = r["Codigo"].ToString()?.Trim() ?? "";
                            string codigo = origCode;
                            if (!seenCodes.ContainsKey(origCode))
                            {
                                seenCodes[origCode] = 1;
                            }
                            else
                            {
                                // Example: source codes "7790", "7790 " and "7790" all trim to
                                // 7790. The first keeps 7790, the second becomes 7790-DUP1 and the
                                // third 7790-DUP2. An empty code is tracked like any other, so a
                                // second empty code becomes -DUP1.
                                int count = seenCodes[origCode];
                                codigo = $"{origCode}-DUP{count}";
                                // The dictionary ignores case, so "ABC" after "abc" updates the
                                // same entry instead of adding a new one.
                                seenCodes[origCode] = count + 1;
                            }

                            // Id, CategoriaId and ProveedorId are copied as they are, so products
                            // keep pointing at the categories and suppliers migrated just before.
                            // Imagen is cast straight to a byte array whenever it is not NULL.
                            return new Core.Entities.Producto {
                            Id = Convert.ToInt32(r["Id"]),
                            Codigo = codigo,
                            Nombre = r["Nombre"].ToString() ?? "",
                            Descripcion = r["Descripcion"]?.ToString() ?? "",
                            PrecioVenta = r.ToDecimalSafe("PrecioVenta"),
                            Costo = r["Costo"] == DBNull.Value ? null : r.ToDecimalSafe("Costo"),
                            StockActual = r.ToDecimalSafe("StockActual"),
                            UnidadMedida = r["UnidadMedida"].ToString() ?? "Unidades",
                            EsFraccionable = Convert.ToBoolean(r["EsFraccionable"]),
                            StockMinimo = r.ToDecimalSafe("StockMinimo"),
                            Activo = Convert.ToBoolean(r["Activo"]),
                            Imagen = r["Imagen"] != DBNull.Value ? (byte[])r["Imagen"] : null,
                            CategoriaId = r["CategoriaId"] == DBNull.Value ? null : Convert.ToInt32(r["CategoriaId"]),
                            ProveedorId = r["ProveedorId"] == DBNull.Value ? null : Convert.ToInt32(r["ProveedorId"]),
                            PrecioOferta = (r.HasColumn("PrecioOferta") && r["PrecioOferta"] != DBNull.Value) ? r.ToDecimalSafe("PrecioOferta") : 0m,
                            OfertaActiva = (r.HasColumn("OfertaActiva") && r["OfertaActiva"] != DBNull.Value) ? Convert.ToBoolean(r["OfertaActiva"]) : false,
                            TieneVariantes = (r.HasColumn("TieneVariantes") && r["TieneVariantes"] != DBNull.Value) ? Convert.ToBoolean(r["TieneVariantes"]) : false,
                            TienePromocionCantidad = (r.HasColumn("TienePromocionCantidad") && r["TienePromocionCantidad"] != DBNull.Value) ? Convert.ToBoolean(r["TienePromocionCantidad"]) : false,
                            CantidadPromocion = (r.HasColumn("CantidadPromocion") && r["CantidadPromocion"] != DBNull.Value) ? r.ToDecimalSafe("CantidadPromocion") : 0m,
                            TipoPromocion = (r.HasColumn("TipoPromocion") && r["TipoPromocion"] != DBNull.Value) ? r["TipoPromocion"].ToString() ?? "Porcentaje" : "Porcentaje",
                            DatoPromocion = (r.HasColumn("DatoPromocion") && r["DatoPromocion"] != DBNull.Value) ? r.ToDecimalSafe("DatoPromocion") : 0m
                            };
                        });

                        // 8. Caja Sesiones
                        MigrarTabla<Core.Entities.CajaSesion>(sqliteConn, destContext, "CajaSesiones", r => new Core.Entities.CajaSesion {
                            Id = Convert.ToInt32(r["Id"]),
                            NumeroCaja = 1,
                            FechaApertura = DateTime.Parse(r["FechaApertura"].ToString() ?? ""),
                            FechaCierre = r["FechaCierre"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(r["FechaCierre"].ToString() ?? ""),
                            SaldoInicial = r.ToDecimalSafe("SaldoInicial"),
                            SaldoFinal = r.ToDecimalSafe("SaldoFinal"),
                            Estado = r["Estado"].ToString() ?? "",
                            TotalVentasEfectivo = r.ToDecimalSafe("TotalVentasEfectivo"),
                            TotalVentasDigital = r.ToDecimalSafe("TotalVentasDigital"),
                            UsuarioApertura = r["UsuarioApertura"].ToString()
                        });

                        // 9. Caja Movimientos
                        MigrarTabla<Core.Entities.CajaMovimiento>(sqliteConn, destContext, "CajaMovimientos", r => new Core.Entities.CajaMovimiento {
                            Id = Convert.ToInt32(r["Id"]),
                            CajaSesionId = Convert.ToInt32(r["CajaSesionId"]),
                            Fecha = DateTime.Parse(r["Fecha"].ToString() ?? ""),
                            Tipo = r["Tipo"].ToString() ?? "",
                            Descripcion = r["Descripcion"].ToString() ?? "",
                            Monto = r.ToDecimalSafe("Monto"),
                            VentaId = r["VentaId"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["VentaId"])
                        });

                        // 10. Ventas
                        MigrarTabla<Core.Entities.Venta>(sqliteConn, destContext, "Ventas", r => new Core.Entities.Venta {
                            Id = Convert.ToInt32(r["Id"]),
                            NumeroFactura = Convert.ToInt32(r["NumeroFactura"]),
                            NumeroCaja = 1,
                            Fecha = DateTime.Parse(r["Fecha"].ToString() ?? ""),
                            ClienteId = r["ClienteId"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["ClienteId"]),
                            Subtotal = r.ToDecimalSafe("Subtotal"),
                            Descuento = r.ToDecimalSafe("Descuento"),
                            Recargo = r.ToDecimalSafe("Recargo"),
                            Total = r.ToDecimalSafe("Total"),
                            MetodoPago = r["MetodoPago"].ToString() ?? "",
                            TipoComprobante = r["TipoComprobante"].ToString() ?? "",
                            Estado = r["Estado"].ToString() ?? "",
                            Cajero = r["Cajero"]?.ToString()
                        });

                        // 11. Venta Detalles
                        MigrarTabla<Core.Entities.VentaDetalle>(sqliteConn, destContext, "VentaDetalles", r => new Core.Entities.VentaDetalle {
                            Id = Convert.ToInt32(r["Id"]),
                            VentaId = Convert.ToInt32(r["VentaId"]),
                            ProductoId = r["ProductoId"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["ProductoId"]),
                            Codigo = r["Codigo"].ToString() ?? "",
                            NombreProducto = r["NombreProducto"].ToString() ?? "",
                            Cantidad = r.ToDecimalSafe("Cantidad"),
                            PrecioUnitario = r.ToDecimalSafe("PrecioUnitario"),
                            Subtotal = r.ToDecimalSafe("Subtotal")
                        });

                        // 12. Movimientos Cuenta y fix de montos negativos (heredados del bug original)
                        MigrarTabla<Core.Entities.MovimientoCuenta>(sqliteConn, destContext, "MovimientosCuenta", r => {
                            // A movement with no TipoMovimiento column, or a NULL value in it, is
                            // treated as Deuda.
                            string tipo = r.HasColumn("TipoMovimiento") && r["TipoMovimiento"] != DBNull.Value ? r["TipoMovimiento"].ToString() ?? "Deuda" : "Deuda";
                            decimal rawMonto = r.ToDecimalSafe("Monto");
                            // The sign follows the type, whatever was stored: Deuda, Mora and
                            // Interes, in any letter case, become positive, and every other type
                            // becomes negative. Example: Pago stored as 500 becomes -500, Deuda
                            // stored as -200 becomes 200, and a movement with no type stored as
                            // -50 becomes 50.
                            decimal fixedMonto = (tipo.Equals("Deuda", StringComparison.OrdinalIgnoreCase) || tipo.Equals("Mora", StringComparison.OrdinalIgnoreCase) || tipo.Equals("Interes", StringComparison.OrdinalIgnoreCase)) 
                                ? Math.Abs(rawMonto) 
                                : -Math.Abs(rawMonto);

                            // Without instalment columns, Cuotas and CuotaActual fall back to 1
                            // and MontoCuota to the absolute raw amount. A raw -300 therefore
                            // migrates as a single instalment of 300.
                            return new Core.Entities.MovimientoCuenta {
                                Id = Convert.ToInt32(r["Id"]),
                                ClienteId = Convert.ToInt32(r["ClienteId"]),
                                Fecha = DateTime.Parse(r["Fecha"].ToString() ?? ""),
                                Descripcion = r["Descripcion"].ToString() ?? "",
                                Monto = fixedMonto,
                                TipoMovimiento = tipo,
                                SaldoAnterior = (r.HasColumn("SaldoAnterior") && r["SaldoAnterior"] != DBNull.Value) ? r.ToDecimalSafe("SaldoAnterior") : 0m,
                                SaldoNuevo = (r.HasColumn("SaldoNuevo") && r["SaldoNuevo"] != DBNull.Value) ? r.ToDecimalSafe("SaldoNuevo") : 0m,
                                Cuotas = (r.HasColumn("Cuotas") && r["Cuotas"] != DBNull.Value) ? Convert.ToInt32(r["Cuotas"]) : 1,
                                CuotaActual = (r.HasColumn("CuotaActual") && r["CuotaActual"] != DBNull.Value) ? Convert.ToInt32(r["CuotaActual"]) : 1,
                                MontoCuota = (r.HasColumn("MontoCuota") && r["MontoCuota"] != DBNull.Value) ? Math.Abs(r.ToDecimalSafe("MontoCuota")) : Math.Abs(rawMonto),
                                MontoPagado = (r.HasColumn("MontoPagado") && r["MontoPagado"] != DBNull.Value) ? r.ToDecimalSafe("MontoPagado") : 0m,
                                EstadoCuota = (r.HasColumn("EstadoCuota") && r["EstadoCuota"] != DBNull.Value) ? r["EstadoCuota"].ToString() : "Pendiente"
                            };
                        });

                        // Reactivar FKs
                        destContext.Database.ExecuteSqlRaw("SET FOREIGN_KEY_CHECKS=1");
                        // Reached only when every table saved. Foreign key checks were switched
                        // back on in the same session just before.
                        MessageBox.Show("Migración completada exitosamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception usually carries the database's own error text for EF save
                // failures, and the stack trace is appended. A failed table therefore shows
                // MigrarTabla's message first and then this one.
                var inner = ex.InnerException != null ? "\nDetalle interno: " + ex.InnerException.Message : "";
                MessageBox.Show($"Error general durante la migración: {ex.Message}{inner}\n{ex.StackTrace}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads every row of the named source table into memory through the mapper, then adds them
        /// all to the context and saves them in a single SaveChanges. An empty table adds and saves
        /// nothing. tableName goes straight into the SELECT; every caller here passes a fixed table
        /// name. On a save error the method names the failing table, then rethrows so the caller's
        /// catch stops the migration.
        /// </summary>
        private void MigrarTabla<T>(SqliteConnection sourceConn, AppDbContext destContext, string tableName, Func<SqliteDataReader, T> mapper) where T : class
        {
            var entities = new List<T>();
            using (var cmd = new SqliteCommand($"SELECT * FROM {tableName}", sourceConn))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The mapper sees the reader positioned on the current row. The reader is
                    // closed before anything is written to the destination.
                    entities.Add(mapper(reader));
                }
            }
            if (entities.Any())
            {
                // The saved entities stay tracked afterwards, and each later table is added to the
                // same context.
                destContext.Set<T>().AddRange(entities);
                try
                {
                    destContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    string innerMsg = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                    MessageBox.Show($"Falló al guardar la tabla '{tableName}'.\nDetalle de MySQL: {innerMsg}", "Error de Base de Datos", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A bare throw keeps the original stack trace, which the outer handler
                    // includes in its message.
                    throw; // Re-lanzar para que el catch general atrape
                }
            }
        }

        // ==========================================
        // DISEÑO INTERNO
        // ==========================================
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container when one exists. base.Dispose then disposes the form
            // and its child controls, including the three buttons the constructor added to
            // panelTools.
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the fixed layout: the title at the top, and the password and tools panels both at
        /// (12, 50), with the tools panel created hidden and disabled. The constructor later adds
        /// three buttons to panelTools and changes its height and the form's, overriding the panel
        /// size and ClientSize set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitulo = new System.Windows.Forms.Label();
            this.btnLimpiarVentas = new System.Windows.Forms.Button();
            this.btnLimpiarProductos = new System.Windows.Forms.Button();
            this.btnLimpiarClientes = new System.Windows.Forms.Button();
            this.btnLimpiarProveedores = new System.Windows.Forms.Button();
            this.btnLimpiarCategorias = new System.Windows.Forms.Button();
            this.btnLimpiarTodo = new System.Windows.Forms.Button();
            this.btnGenerarIdentificacion = new Button();
            this.btnMigrarMySQL = new Button();

            this.panelPassword = new System.Windows.Forms.Panel();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.btnLogin = new System.Windows.Forms.Button();
            
            this.panelTools = new System.Windows.Forms.Panel();
            this.panelPassword.SuspendLayout();
            this.panelTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.lblTitulo.ForeColor = System.Drawing.Color.Red;
            this.lblTitulo.Location = new System.Drawing.Point(12, 9);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Text = "HERRAMIENTAS DE ADMIN";
            this.lblTitulo.Size = new System.Drawing.Size(248, 25);
            this.lblTitulo.TabIndex = 0;
            // 
            // panelPassword
            // 
            this.panelPassword.Controls.Add(this.btnLogin);
            this.panelPassword.Controls.Add(this.lblPassword);
            this.panelPassword.Controls.Add(this.txtPassword);
            this.panelPassword.Location = new System.Drawing.Point(12, 50);
            this.panelPassword.Name = "panelPassword";
            this.panelPassword.Size = new System.Drawing.Size(260, 150);
            this.panelPassword.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.ForeColor = System.Drawing.Color.White;
            this.lblPassword.Location = new System.Drawing.Point(3, 10);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(127, 15);
            this.lblPassword.TabIndex = 0;
            this.lblPassword.Text = "Contraseña de Acceso:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(3, 30);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(250, 23);
            this.txtPassword.TabIndex = 1;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(177, 60);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 2;
            this.btnLogin.Text = "Entrar";
            this.btnLogin.UseVisualStyleBackColor = true;
            // 
            // panelTools
            // 
            this.panelTools.Controls.Add(this.btnMigrarMySQL);
            this.panelTools.Controls.Add(this.btnLimpiarTodo);
            this.panelTools.Controls.Add(this.btnGenerarIdentificacion);
            this.panelTools.Controls.Add(this.btnLimpiarCategorias);
            this.panelTools.Controls.Add(this.btnLimpiarProveedores);
            this.panelTools.Controls.Add(this.btnLimpiarClientes);
            this.panelTools.Controls.Add(this.btnLimpiarProductos);
            this.panelTools.Controls.Add(this.btnLimpiarVentas);
            this.panelTools.Enabled = false;
            this.panelTools.Location = new System.Drawing.Point(12, 50);
            this.panelTools.Name = "panelTools";
            this.panelTools.Size = new System.Drawing.Size(260, 380);
            this.panelTools.TabIndex = 2;
            this.panelTools.Visible = false;
            // 
            // btnLimpiarVentas (Estilo Botón MODERN)
            // 
            this.btnLimpiarVentas.BackColor = System.Drawing.Color.Firebrick;
            this.btnLimpiarVentas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarVentas.ForeColor = System.Drawing.Color.White;
            this.btnLimpiarVentas.Location = new System.Drawing.Point(3, 13);
            this.btnLimpiarVentas.Name = "btnLimpiarVentas";
            this.btnLimpiarVentas.Size = new System.Drawing.Size(250, 40);
            this.btnLimpiarVentas.TabIndex = 0;
            this.btnLimpiarVentas.Text = "LIMPIAR VENTAS (Reiniciar Numeración)";
            this.btnLimpiarVentas.UseVisualStyleBackColor = false;
            // 
            // btnLimpiarProductos 
            // 
            this.btnLimpiarProductos.BackColor = System.Drawing.Color.Firebrick;
            this.btnLimpiarProductos.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarProductos.ForeColor = System.Drawing.Color.White;
            this.btnLimpiarProductos.Location = new System.Drawing.Point(3, 56);
            this.btnLimpiarProductos.Name = "btnLimpiarProductos";
            this.btnLimpiarProductos.Size = new System.Drawing.Size(250, 35);
            this.btnLimpiarProductos.TabIndex = 1;
            this.btnLimpiarProductos.Text = "LIMPIAR PRODUCTOS";
            this.btnLimpiarProductos.UseVisualStyleBackColor = false;
            // 
            // btnLimpiarClientes 
            // 
            this.btnLimpiarClientes.BackColor = System.Drawing.Color.Firebrick;
            this.btnLimpiarClientes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarClientes.ForeColor = System.Drawing.Color.White;
            this.btnLimpiarClientes.Location = new System.Drawing.Point(3, 97);
            this.btnLimpiarClientes.Name = "btnLimpiarClientes";
            this.btnLimpiarClientes.Size = new System.Drawing.Size(250, 35);
            this.btnLimpiarClientes.TabIndex = 2;
            this.btnLimpiarClientes.Text = "LIMPIAR CLIENTES";
            this.btnLimpiarClientes.UseVisualStyleBackColor = false;
            // 
            // btnLimpiarProveedores 
            // 
            this.btnLimpiarProveedores.BackColor = System.Drawing.Color.Firebrick;
            this.btnLimpiarProveedores.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarProveedores.ForeColor = System.Drawing.Color.White;
            this.btnLimpiarProveedores.Location = new System.Drawing.Point(3, 138);
            this.btnLimpiarProveedores.Name = "btnLimpiarProveedores";
            this.btnLimpiarProveedores.Size = new System.Drawing.Size(250, 35);
            this.btnLimpiarProveedores.TabIndex = 3;
            this.btnLimpiarProveedores.Text = "LIMPIAR PROVEEDORES";
            this.btnLimpiarProveedores.UseVisualStyleBackColor = false;
            // 
            // btnLimpiarCategorias 
            // 
            this.btnLimpiarCategorias.BackColor = System.Drawing.Color.Firebrick;
            this.btnLimpiarCategorias.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarCategorias.ForeColor = System.Drawing.Color.White;
            this.btnLimpiarCategorias.Location = new System.Drawing.Point(3, 179);
            this.btnLimpiarCategorias.Name = "btnLimpiarCategorias";
            this.btnLimpiarCategorias.Size = new System.Drawing.Size(250, 35);
            this.btnLimpiarCategorias.TabIndex = 4;
            this.btnLimpiarCategorias.Text = "LIMPIAR CATEGORÍAS";
            this.btnLimpiarCategorias.UseVisualStyleBackColor = false;
            // 
            // btnLimpiarTodo
            // 
            this.btnLimpiarTodo.BackColor = System.Drawing.Color.Black;
            this.btnLimpiarTodo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLimpiarTodo.ForeColor = System.Drawing.Color.Red;
            this.btnLimpiarTodo.Location = new System.Drawing.Point(3, 230);
            this.btnLimpiarTodo.Name = "btnLimpiarTodo";
            this.btnLimpiarTodo.Size = new System.Drawing.Size(250, 40);
            this.btnLimpiarTodo.TabIndex = 5;
            this.btnLimpiarTodo.Text = "FACTORY RESET (TODO)";
            this.btnLimpiarTodo.UseVisualStyleBackColor = false;
            // 
            // btnGenerarIdentificacion (Estilo Botón MODERN)
            // 
            this.btnGenerarIdentificacion.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            this.btnGenerarIdentificacion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGenerarIdentificacion.ForeColor = System.Drawing.Color.White;
            this.btnGenerarIdentificacion.Location = new System.Drawing.Point(3, 276);
            this.btnGenerarIdentificacion.Name = "btnGenerarIdentificacion";
            this.btnGenerarIdentificacion.Size = new System.Drawing.Size(250, 40);
            this.btnGenerarIdentificacion.TabIndex = 6;
            this.btnGenerarIdentificacion.Text = "GENERAR TICKET IDENTIFICACIÓN";
            this.btnGenerarIdentificacion.UseVisualStyleBackColor = false;
            // 
            // btnMigrarMySQL
            // 
            this.btnMigrarMySQL.BackColor = System.Drawing.Color.ForestGreen;
            this.btnMigrarMySQL.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMigrarMySQL.ForeColor = System.Drawing.Color.White;
            this.btnMigrarMySQL.Location = new System.Drawing.Point(3, 322);
            this.btnMigrarMySQL.Name = "btnMigrarMySQL";
            this.btnMigrarMySQL.Size = new System.Drawing.Size(250, 40);
            this.btnMigrarMySQL.TabIndex = 7;
            this.btnMigrarMySQL.Text = "MIGRAR DATOS SQLITE -> MYSQL";
            this.btnMigrarMySQL.UseVisualStyleBackColor = false;
            // 
            // FormAdminTools
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(20, 20, 20);
            this.ClientSize = new System.Drawing.Size(284, 450);
            this.Controls.Add(this.panelTools);
            this.Controls.Add(this.panelPassword);
            this.Controls.Add(this.lblTitulo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormAdminTools";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Admin Tools";
            this.panelPassword.ResumeLayout(false);
            this.panelPassword.PerformLayout();
            this.panelTools.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
