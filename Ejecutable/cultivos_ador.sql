-- SQLite file of the NecesidadesHidricas library (NecesidadesHidricas, ClassBD_SQLITE):
-- built into Ejecutable/cultivos_ador.db by the build (NecesidadesHidricas.csproj).
-- estacion: the SIAR stations, id_provincia/id_estacion as SIAR numbers them, id_ador the
-- station's id in ADOR; variedad: the crops (those of id_tipo_calculo 4 are listed);
-- kc_referencia: initial, mid and final Kc of a crop (by orden); fases_integral and
-- rel_fases_integral: its stages after sowing (FLO flowering, HDU hard stone, COS harvest,
-- CHO leaf fall), each lasting grados_dia days after the previous one; anyo_disponible: the
-- daily climate the library downloads from SIAR and keeps.
CREATE TABLE estacion (id INTEGER PRIMARY KEY, nombre TEXT, id_provincia INTEGER, id_estacion INTEGER, id_ador INTEGER);
CREATE TABLE variedad (id INTEGER PRIMARY KEY, nombre TEXT, id_tipo_calculo INTEGER);
CREATE TABLE kc_referencia (id INTEGER PRIMARY KEY, nombre TEXT, kc REAL, id_variedad INTEGER, orden INTEGER);
CREATE TABLE fases_integral (id INTEGER PRIMARY KEY, nombre TEXT, leyenda TEXT);
CREATE TABLE rel_fases_integral (id INTEGER PRIMARY KEY, id_variedad INTEGER, id_fases_integral INTEGER, grados_dia REAL, orden INTEGER);
CREATE TABLE anyo_disponible (id INTEGER PRIMARY KEY, temperatura_media REAL, precipitacion REAL, et0 REAL, fecha TEXT, dia_anyo INTEGER, id_estacion INTEGER);

INSERT INTO estacion VALUES (1, 'Ejea de los Caballeros', 50, 8, 1);
INSERT INTO estacion VALUES (2, 'Tauste', 50, 10, 2);
INSERT INTO estacion VALUES (3, 'Huesca', 22, 4, 3);

INSERT INTO variedad VALUES (1, 'Maíz', 4);
INSERT INTO variedad VALUES (2, 'Alfalfa', 4);
INSERT INTO variedad VALUES (3, 'Olivo', 4);
INSERT INTO variedad VALUES (4, 'Cebada', 1);

INSERT INTO kc_referencia VALUES (1, 'Kc inicial', 0.3, 1, 1);
INSERT INTO kc_referencia VALUES (2, 'Kc medio', 1.2, 1, 2);
INSERT INTO kc_referencia VALUES (3, 'Kc final', 0.6, 1, 3);
INSERT INTO kc_referencia VALUES (4, 'Kc inicial', 0.4, 2, 1);
INSERT INTO kc_referencia VALUES (5, 'Kc medio', 0.95, 2, 2);
INSERT INTO kc_referencia VALUES (6, 'Kc final', 0.9, 2, 3);
INSERT INTO kc_referencia VALUES (7, 'Kc inicial', 0.65, 3, 1);
INSERT INTO kc_referencia VALUES (8, 'Kc medio', 0.7, 3, 2);
INSERT INTO kc_referencia VALUES (9, 'Kc final', 0.7, 3, 3);

INSERT INTO fases_integral VALUES (1, 'Floración', 'FLO');
INSERT INTO fases_integral VALUES (2, 'Endurecimiento del hueso', 'HDU');
INSERT INTO fases_integral VALUES (3, 'Cosecha', 'COS');
INSERT INTO fases_integral VALUES (4, 'Caída de hoja', 'CHO');

INSERT INTO rel_fases_integral VALUES (1, 1, 1, 30, 1);
INSERT INTO rel_fases_integral VALUES (2, 1, 2, 40, 2);
INSERT INTO rel_fases_integral VALUES (3, 1, 3, 50, 3);
INSERT INTO rel_fases_integral VALUES (4, 1, 4, 30, 4);
INSERT INTO rel_fases_integral VALUES (5, 2, 1, 10, 1);
INSERT INTO rel_fases_integral VALUES (6, 2, 2, 30, 2);
INSERT INTO rel_fases_integral VALUES (7, 2, 3, 150, 3);
INSERT INTO rel_fases_integral VALUES (8, 2, 4, 60, 4);
INSERT INTO rel_fases_integral VALUES (9, 3, 1, 60, 1);
INSERT INTO rel_fases_integral VALUES (10, 3, 2, 60, 2);
INSERT INTO rel_fases_integral VALUES (11, 3, 3, 120, 3);
INSERT INTO rel_fases_integral VALUES (12, 3, 4, 60, 4);
