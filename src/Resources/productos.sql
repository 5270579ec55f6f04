-- Catálogo de productos de ejemplo (Herramientas de Admin > Importar Catálogo).
-- Columnas: Id, Codigo, Nombre, Descripcion, PrecioVenta, Costo, StockActual, UnidadMedida,
-- EsFraccionable, StockMinimo, CategoriaId, Activo, PrecioOferta, OfertaActiva, TieneVariantes,
-- CantidadPromocion, TipoPromocion, DatoPromocion, ProveedorId, CategoriaFiscalId.
-- Los precios van en 0 para que el comercio cargue los suyos.
INSERT INTO Productos (Id, Codigo, Nombre, Descripcion, PrecioVenta, Costo, StockActual, UnidadMedida, EsFraccionable, StockMinimo, CategoriaId, Activo, PrecioOferta, OfertaActiva, TieneVariantes, CantidadPromocion, TipoPromocion, DatoPromocion, ProveedorId, CategoriaFiscalId) VALUES
(1, '7790000000017', 'Yerba Mate 1 kg', 'Yerba mate con palo', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(2, '7790000000024', 'Azúcar 1 kg', 'Azúcar común tipo A', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(3, '7790000000031', 'Fideos Spaghetti 500 g', 'Fideos secos de sémola', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(4, '7790000000048', 'Aceite de Girasol 1,5 L', 'Aceite de girasol', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(5, '7790000000055', 'Galletitas de Agua 300 g', 'Galletitas crackers', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(6, '2000000000015', 'Queso Cremoso', 'Queso cremoso por peso', 0, NULL, 0, 'KG', 1, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(7, '7790000000062', 'Dulce de Leche 400 g', 'Dulce de leche clásico', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL),
(8, '7790000000079', 'Gaseosa Cola 2,25 L', 'Bebida gaseosa sabor cola', 0, NULL, 0, 'Unidad', 0, 0, NULL, 1, 0, 0, 0, 0, 'Porcentaje', 0, NULL, NULL);
