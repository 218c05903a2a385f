-- Stand-in data for the application server: created in memory at each start.
CREATE TABLE usuarios (usuario TEXT PRIMARY KEY, clave TEXT, tipo TEXT);
INSERT INTO usuarios VALUES ('admin', 'secreto', 'A'), ('ana', 'clave1', 'U');
CREATE TABLE programas (codigo TEXT PRIMARY KEY, ruta TEXT);
INSERT INTO programas VALUES ('NOM01', 'C:\Kactus\Nomina.exe'), ('PER02', 'C:\Kactus\Personal.exe');
CREATE TABLE salidas (usuario TEXT, programa TEXT, fecha TEXT);
INSERT INTO salidas VALUES ('admin', 'NOM01', '2026-01-05 08:00:00'), ('ana', 'PER02', '2026-01-06 17:30:00');
CREATE TABLE rmt (id INTEGER PRIMARY KEY, usuario TEXT, empresa TEXT, datos TEXT);
INSERT INTO rmt (usuario, empresa, datos) VALUES ('admin', '01', 'ALTA|100'), ('ana', '02', 'BAJA|200');
CREATE TABLE empleados (codigo INTEGER PRIMARY KEY, nombre TEXT, cargo TEXT);
INSERT INTO empleados VALUES (1, 'Laura Gomez', 'Analista'), (2, 'Pedro Ruiz', 'Contador'), (3, 'Marta Diaz', NULL);
