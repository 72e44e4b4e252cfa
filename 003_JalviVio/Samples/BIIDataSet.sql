-- The sample data source that the program sets up on its first start (Samples\BIIDataSet.mdb).
-- It is an SQLite database, which the ADODB stand-in opens in place of an Access file.
-- Rebuild it with:
--   python3 -c "import sqlite3,sys; c=sqlite3.connect(sys.argv[2]); c.executescript(open(sys.argv[1]).read()); c.commit()" BIIDataSet.sql BIIDataSet.mdb
-- (delete the old BIIDataSet.mdb first).
PRAGMA foreign_keys = ON;

CREATE TABLE Customers (
	CustomerID INTEGER PRIMARY KEY,
	CompanyName VARCHAR(40) NOT NULL,
	ContactName VARCHAR(30),
	City VARCHAR(15),
	Country VARCHAR(15),
	Phone VARCHAR(24)
);

CREATE TABLE Products (
	ProductID INTEGER PRIMARY KEY,
	ProductName VARCHAR(40) NOT NULL UNIQUE,
	Category VARCHAR(20),
	UnitPrice CURRENCY NOT NULL DEFAULT 0,
	UnitsInStock SMALLINT,
	Discontinued BIT NOT NULL DEFAULT 0
);

CREATE TABLE Orders (
	OrderID INTEGER PRIMARY KEY,
	CustomerID INTEGER NOT NULL REFERENCES Customers (CustomerID),
	OrderDate DATETIME NOT NULL,
	ShipCity VARCHAR(15),
	Freight CURRENCY
);
CREATE INDEX OrderDate ON Orders (OrderDate);

CREATE TABLE OrderDetails (
	OrderID INTEGER NOT NULL REFERENCES Orders (OrderID),
	ProductID INTEGER NOT NULL REFERENCES Products (ProductID),
	Quantity SMALLINT NOT NULL CHECK (Quantity > 0),
	UnitPrice CURRENCY NOT NULL,
	Discount REAL NOT NULL DEFAULT 0,
	PRIMARY KEY (OrderID, ProductID)
);

CREATE VIEW CustomerOrders AS
	SELECT Customers.CompanyName, Customers.Country, Orders.OrderID, Orders.OrderDate, Orders.Freight
	FROM Customers INNER JOIN Orders ON Customers.CustomerID = Orders.CustomerID;

INSERT INTO Customers VALUES (1, 'Alpine Outfitters', 'Maria Berg', 'Innsbruck', 'Austria', '0512-334455');
INSERT INTO Customers VALUES (2, 'Harbour Foods', 'Tom Reilly', 'Cork', 'Ireland', '021-4567890');
INSERT INTO Customers VALUES (3, 'Sol y Mar', 'Lucia Ortega', 'Valencia', 'Spain', '96-3214567');
INSERT INTO Customers VALUES (4, 'Nordlicht Handel', 'Jens Paulsen', 'Kiel', 'Germany', '0431-998877');
INSERT INTO Customers VALUES (5, 'Prairie Grocers', 'Ann Miller', 'Regina', 'Canada', '306-555-0142');
INSERT INTO Customers VALUES (6, 'Lotus Trading', 'Mei Chen', 'Singapore', 'Singapore', '6543-2109');
INSERT INTO Customers VALUES (7, 'Bistro Lumiere', 'Paul Girard', 'Lyon', 'France', '04-78-12-34-56');
INSERT INTO Customers VALUES (8, 'Green Valley Co-op', NULL, 'Portland', 'USA', NULL);

INSERT INTO Products VALUES (1, 'Mountain Tea', 'Beverages', 12.50, 40, 0);
INSERT INTO Products VALUES (2, 'Espresso Beans', 'Beverages', 18.00, 25, 0);
INSERT INTO Products VALUES (3, 'Olive Oil', 'Condiments', 9.75, 60, 0);
INSERT INTO Products VALUES (4, 'Sea Salt', 'Condiments', 3.20, 120, 0);
INSERT INTO Products VALUES (5, 'Rye Crackers', 'Grains', 4.10, 0, 1);
INSERT INTO Products VALUES (6, 'Basmati Rice', 'Grains', 6.90, 75, 0);
INSERT INTO Products VALUES (7, 'Smoked Salmon', 'Seafood', 24.00, 12, 0);
INSERT INTO Products VALUES (8, 'Alpine Cheese', 'Dairy', 15.40, 30, 0);
INSERT INTO Products VALUES (9, 'Dark Chocolate', 'Confections', 5.60, 80, 0);
INSERT INTO Products VALUES (10, 'Maple Syrup', 'Condiments', 11.25, 18, 0);

INSERT INTO Orders VALUES (1001, 1, '2023-01-12 00:00:00', 'Innsbruck', 12.40);
INSERT INTO Orders VALUES (1002, 2, '2023-01-20 00:00:00', 'Cork', 8.15);
INSERT INTO Orders VALUES (1003, 3, '2023-02-03 00:00:00', 'Valencia', 15.00);
INSERT INTO Orders VALUES (1004, 1, '2023-02-17 00:00:00', 'Innsbruck', 6.75);
INSERT INTO Orders VALUES (1005, 4, '2023-03-01 00:00:00', 'Kiel', 22.30);
INSERT INTO Orders VALUES (1006, 5, '2023-03-15 00:00:00', 'Regina', 31.10);
INSERT INTO Orders VALUES (1007, 6, '2023-04-02 00:00:00', 'Singapore', 44.90);
INSERT INTO Orders VALUES (1008, 7, '2023-04-18 00:00:00', 'Lyon', 9.60);
INSERT INTO Orders VALUES (1009, 3, '2023-05-05 00:00:00', 'Valencia', 13.20);
INSERT INTO Orders VALUES (1010, 8, '2023-05-21 00:00:00', 'Portland', 27.80);
INSERT INTO Orders VALUES (1011, 2, '2023-06-09 00:00:00', 'Cork', 7.45);
INSERT INTO Orders VALUES (1012, 4, '2023-06-28 00:00:00', 'Kiel', 18.00);

INSERT INTO OrderDetails VALUES (1001, 1, 10, 12.50, 0);
INSERT INTO OrderDetails VALUES (1001, 8, 4, 15.40, 0.05);
INSERT INTO OrderDetails VALUES (1002, 7, 6, 24.00, 0);
INSERT INTO OrderDetails VALUES (1002, 4, 20, 3.20, 0);
INSERT INTO OrderDetails VALUES (1003, 3, 12, 9.75, 0.1);
INSERT INTO OrderDetails VALUES (1003, 6, 15, 6.90, 0);
INSERT INTO OrderDetails VALUES (1004, 2, 3, 18.00, 0);
INSERT INTO OrderDetails VALUES (1005, 9, 25, 5.60, 0.15);
INSERT INTO OrderDetails VALUES (1005, 10, 8, 11.25, 0);
INSERT INTO OrderDetails VALUES (1006, 10, 14, 11.25, 0.05);
INSERT INTO OrderDetails VALUES (1006, 6, 30, 6.90, 0);
INSERT INTO OrderDetails VALUES (1007, 7, 10, 24.00, 0.1);
INSERT INTO OrderDetails VALUES (1007, 1, 5, 12.50, 0);
INSERT INTO OrderDetails VALUES (1008, 8, 7, 15.40, 0);
INSERT INTO OrderDetails VALUES (1008, 3, 9, 9.75, 0);
INSERT INTO OrderDetails VALUES (1009, 4, 40, 3.20, 0.2);
INSERT INTO OrderDetails VALUES (1010, 2, 12, 18.00, 0);
INSERT INTO OrderDetails VALUES (1010, 9, 18, 5.60, 0);
INSERT INTO OrderDetails VALUES (1011, 1, 6, 12.50, 0);
INSERT INTO OrderDetails VALUES (1012, 8, 11, 15.40, 0.05);
INSERT INTO OrderDetails VALUES (1012, 2, 5, 18.00, 0);
