/*
 * Checks the customer list and the customer credit-account window end to end. The first test
 * creates, searches, edits and deactivates a customer through FormClientes and the dialogs it
 * opens, then reads the row back from the database. The second test seeds a customer and a
 * three-instalment debt with CuentaCorrienteService. It then pays, pays one instalment, adds
 * interest, edits two movements and sets the balance through FormCuentaCorriente, checking the
 * service's balance after each step. Dialogs opened by a click are answered by the handlers given
 * to Modal, one per dialog, in the order the dialogs appear.
 */
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection are not run in parallel with each other.
    /// </summary>
    [Collection("Profile")]
    public class ClientesTests : ProfileTest
    {
        [Fact]
        public void Customers_NewEditSearchAndState()
        {
            using var form = new FormClientes();
            form.Show();
            var grid = Ctl<DataGridView>(form, "gridClientes");

            // The first handler works the new-customer dialog. Pressing Save with empty fields
            // brings up a validation box, which Ok answers and which the test finds as the second
            // entry in Seen. The fields are then filled and saved.
            using (var modal = new Modal(f =>
            {
                Click(f, "btnGuardar");
                Ctl<TextBox>(f, "txtNombre").Text = "María López";
                Ctl<TextBox>(f, "txtDocumento").Text = "27123456";
                Ctl<ComboBox>(f, "cmbTipoResponsabilidad").SelectedItem = "Monotributista";
                Ctl<NumericUpDown>(f, "numLimiteCredito").Value = 5000;
                Click(f, "btnGuardar");
            }, Ok))
            {
                Click(form, "btnNuevo");
                Assert.StartsWith("Validación", modal.Seen[1]);
            }
            // The grid holds two rows after one customer is added, so it already held one row
            // before.
            Assert.Equal(2, grid.Rows.Count);

            // Typing filters the grid at once. The lower-case "maría" still finds "María López",
            // so the search ignores case.
            Ctl<TextBox>(form, "txtBuscar").Text = "maría";
            Assert.Equal("María López", grid.Rows.Cast<DataGridViewRow>().Single().Cells["Nombre"].Value);
            // The selected row is the one Edit opens. The handler checks the saved document, then
            // adds a phone number.
            Seleccionar(grid, 0);
            using (new Modal(f =>
            {
                Assert.Equal("27123456", Ctl<TextBox>(f, "txtDocumento").Text);
                Ctl<TextBox>(f, "txtTelefono").Text = "341-5551234";
                Click(f, "btnGuardar");
            }))
                Click(form, "btnEditar");

            // Yes confirms the state change. The deactivated customer drops out of the grid, which
            // is still filtered to that customer.
            using (new Modal(Yes)) Click(form, "btnEstado");
            Assert.Equal(0, grid.Rows.Count);

            using var db = new AppDbContext();
            var c = db.Clientes.Single(x => x.Documento == "27123456");
            // Every field set in the dialogs was stored, and Activo false shows that the state
            // button deactivated the customer.
            Assert.Equal(("María López", "341-5551234", "Monotributista", 5000m, false), (c.Nombre, c.Telefono, c.TipoResponsabilidad, c.LimiteCredito, c.Activo));
        }

        [Fact]
        public void CreditAccount_PaymentInstalmentFeeStartingDebtAndEdit()
        {
            int id;
            using (var db = new AppDbContext())
            {
                var c = new Cliente { Nombre = "Juan Gómez", LimiteCredito = 10000m };
                db.Clientes.Add(c);
                db.SaveChanges();
                id = c.Id;
            }
            var cc = new CuentaCorrienteService();
            // A negative amount records a debt: 3000 split into three instalments of 1000, leaving
            // a balance of 3000.
            cc.RegistrarMovimiento(id, -3000m, "Venta #1", 3);

            using var form = new FormCuentaCorriente(id);
            form.Show();
            var movimientos = Ctl<DataGridView>(form, "gridMovimientos");
            var cuotas = Ctl<DataGridView>(form, "gridCuotas");
            Assert.Single(movimientos.Rows);

            // A payment of 500 is entered in the amount dialog, leaving 3000 − 500 = 2500.
            using (new Modal(f => { Ctl<NumericUpDown>(f, "numCantidad").Value = 500; Click(f, "btnAceptar"); }, Ok))
                Click(form, "btnPago");
            Assert.Equal(2500m, cc.GetSaldo(id));

            // The sale (now the older row) lists its three unpaid instalments; the second is paid.
            Seleccionar(movimientos, 1);
            Assert.Equal(3, cuotas.Rows.Count);
            Seleccionar(cuotas, 1);
            // The 500 payment went to the oldest instalment, so the selected second instalment is
            // still owed in full. Yes confirms paying it and Ok closes the result box: 2500 − 1000
            // = 1500.
            using (new Modal(Yes, Ok)) Click(form, "btnPagarCuota");
            Assert.Equal(1500m, cc.GetSaldo(id));

            // Text that is not a number is refused. The following message box holds "Porcentaje
            // inválido".
            using (var modal = new Modal(Type("cien"), Ok))
            {
                Click(form, "btnInteres");
                Assert.Contains("Porcentaje inválido", modal.Seen[1]);
            }
            // 10% interest on the 1500 balance adds 150, giving 1650.
            using (new Modal(Type("10"), Yes)) Click(form, "btnInteres");
            Assert.Equal(1650m, cc.GetSaldo(id));

            // Row 0 is the newest movement, the interest charge. Raising it from 150 to 200 adds
            // 50, giving 1700.
            Seleccionar(movimientos, 0);
            using (new Modal(Type("200"), Yes, Ok)) Click(form, "btnEditarImporte");
            Assert.Equal(1700m, cc.GetSaldo(id));

            // The 500 payment edited to 400 stays a payment: 3000, 2600, 1600, 1800.
            Seleccionar(movimientos, 2);
            using (new Modal(Type("400"), Yes, Ok)) Click(form, "btnEditarImporte");
            // The top row's Saldo cell is the running balance after the newest movement, so it
            // must match the service's total of 1800.
            Assert.Equal("$ " + 1800m.ToString("N2"), movimientos.Rows[0].Cells["Saldo"].Value);
            Assert.Equal(1800m, cc.GetSaldo(id));

            // The adjustment sets the balance to a target rather than adding to it. The
            // confirmation quotes the resulting 2000 before Yes accepts it.
            using (var modal = new Modal(f => { Ctl<NumericUpDown>(f, "numCantidad").Value = 2000; Click(f, "btnAceptar"); }, Yes))
            {
                Click(form, "btnAjuste");
                Assert.Contains("El saldo quedará en $ " + 2000m.ToString("N2"), modal.Seen[1]);
            }
            Assert.Equal(2000m, cc.GetSaldo(id));
            Assert.Equal("Saldo: $ " + 2000m.ToString("N2"), Ctl<Label>(form, "lblSaldo").Text);

            // Opened with no customer: the first one listed shows its account.
            using var sinCliente = new FormCuentaCorriente();
            sinCliente.Show();
            // The account shown on opening is this customer's, with its 2000 balance.
            Assert.Equal("Saldo: $ " + 2000m.ToString("N2"), Ctl<Label>(sinCliente, "lblSaldo").Text);
        }
    }
}
