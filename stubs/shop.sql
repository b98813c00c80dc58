-- STAND-IN: the shop server's database, only the tables and columns that RestauPrint reads, in
-- the order that gives its print-rows query the column names Form1 reads (a name met again
-- after a `0 '_xx'` marker comes out as xx.NAME). Loaded by stubs/load-shop-db.sh.
DROP TABLE IF EXISTS ishop_prpre, order_main, ishop_mbr, order_line, ishop_item, reseller, order_prop;

CREATE TABLE reseller (RESELID INT PRIMARY KEY, PASSWD VARCHAR(40), AGENTID INT, RE_NAME VARCHAR(60), NAME VARCHAR(60));

CREATE TABLE ishop_prpre (ORDERID INT, ORDLINE INT, SUBID INT, PRTYPE INT, PRID INT, PRINTPOS INT, PRINTSEQ INT,
  PRDONE INT, FLEXNO INT, PRCOMMAND VARCHAR(200), PRPARAM VARCHAR(200), INAME VARCHAR(60));

CREATE TABLE order_main (ORDERID INT PRIMARY KEY, AGENTID INT, MBR_LOGIN VARCHAR(20), RE_RESELID INT, STATE INT,
  APODIXI VARCHAR(20), COMMENT VARCHAR(200), DISCOUNT DECIMAL(6,2), DISCTOTAL DECIMAL(12,2), NETTOTAL DECIMAL(12,2),
  VATTOTAL DECIMAL(12,2), GRANDTOTAL DECIMAL(12,2));

CREATE TABLE ishop_mbr (AGENTID INT, LOGIN VARCHAR(20), COMPANY VARCHAR(60), JOB VARCHAR(60), VATNO VARCHAR(20),
  DOY VARCHAR(40), NAME VARCHAR(60), ADDR1 VARCHAR(60), ADDR2 VARCHAR(60), CITY VARCHAR(40), STATE VARCHAR(40),
  ZIP VARCHAR(10), COUNTRY VARCHAR(40), PHONE VARCHAR(20), FAX VARCHAR(20), FLOOR VARCHAR(10), BELL VARCHAR(20),
  VATPER DECIMAL(5,2));

CREATE TABLE order_line (ORDERID INT, ORDLINE INT, SUBID INT, ICODE VARCHAR(20), ISUBCODE VARCHAR(20), INAME VARCHAR(60),
  UNIT VARCHAR(10), COMMENTS VARCHAR(200), QUANTITY DECIMAL(10,3), PRICE DECIMAL(12,2), GTPRICE DECIMAL(12,2),
  FULLPRICE DECIMAL(12,2), FULLPRNET DECIMAL(12,2), FULLPRNEG DECIMAL(12,2), VATPER DECIMAL(5,2), DISCOUNT DECIMAL(6,2),
  INETVALUE DECIMAL(12,2), IVATVALUE DECIMAL(12,2), VATCTGTAM INT);

CREATE TABLE ishop_item (AGENTID INT, CODE VARCHAR(20), INAME VARCHAR(60), VATPER DECIMAL(5,2));

CREATE TABLE order_prop (ORDERID INT, PNAME VARCHAR(40), PVALUE VARCHAR(200));

INSERT INTO reseller VALUES (7, 'secret', 3, 'Εστιατόριο Δοκιμή', 'Κεντρικό');
INSERT INTO ishop_mbr VALUES (3, 'T12', 'Τραπέζι 12', '', '', '', 'Σάλα', 'Οδός 1', '', 'Αθήνα', 'Αττική', '10000', 'GR', '2100000000', '', '', '', 24),
  (3, 'T05', 'Τραπέζι 5', '', '', '', 'Βεράντα', '', '', 'Αθήνα', '', '', 'GR', '', '', '', '', 24);
INSERT INTO ishop_item VALUES (3, 'C1', 'Καφές', 24), (3, 'P1', 'Πίτα', 13), (3, 'S1', 'Σαλάτα', 13);
-- Order 1001: two lines for print position 1 (the bar). Order 1002: a receipt (print type 2) to be signed.
INSERT INTO order_main VALUES (1001, 3, 'T12', 7, 0, '', '', 0, 0, 8.06, 1.94, 10.00),
  (1002, 3, 'T05', 7, 0, 'A-17', '', 0, 0, 7.26, 1.74, 9.00);
INSERT INTO order_line VALUES (1001, 1, 0, 'C1', '', 'Καφές φρέντο', 'τεμ', '', 2, 3.50, 3.50, 3.50, 2.82, 3.50, 24, 0, 5.65, 1.35, 1),
  (1001, 2, 0, 'P1', '', 'Πίτα', 'τεμ', '', 1, 3.00, 3.00, 3.00, 2.65, 3.00, 13, 0, 2.65, 0.35, 2),
  (1002, 1, 0, 'S1', '', 'Σαλάτα', 'τεμ', '', 1, 9.00, 9.00, 9.00, 7.96, 9.00, 13, 0, 7.96, 1.04, 2);
INSERT INTO ishop_prpre VALUES (1001, 1, 0, 1, 1, 1, 1, 0, 0, '@PRCOMMAND@', '@PRPARAM@', ''),
  (1001, 2, 0, 1, 1, 1, 2, 0, 0, '@PRCOMMAND@', '@PRPARAM@', ''),
  (1002, 1, 0, 2, 2, 2, 1, 0, 0, '@PRCOMMAND@', '@PRPARAM@', '');
INSERT INTO order_prop VALUES (1002, 'PAYWAY', 'Μετρητά');
