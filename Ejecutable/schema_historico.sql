-- QUAVALIO: historic database ("ador2historico", CapaNegocioBaseHistorico)
-- Loaded into an empty database: psql -v ON_ERROR_STOP=1 -d <db> -f <this file>.
-- Tables and columns are the ones the QUAVALIO code's SQL reads and writes; types follow how the
-- code writes and reads each value. The fiscal years are created by EjercicioManager.SaveEjercicio.

SET client_encoding = 'UTF8';

-- PostgreSQL 15 compatibility, set on whichever database this file is loaded into:
-- * AccesoDBPostgres.GetSecuencia reads pg_attrdef.adsrc (dropped in PostgreSQL 12) to find the
--   serial sequence of the table being inserted into; the view public.pg_attrdef adds that column,
--   and public comes before pg_catalog in the database's search_path so the unqualified name finds
--   the view (an insert into paraje then finds nextval('paraje_id_seq'::regclass)).
-- * The code writes dates as dd/MM/yyyy (es-ES short date), so dates are read day first.
DO $$
BEGIN
    EXECUTE format('ALTER DATABASE %I SET search_path = public, pg_catalog', current_database());
    EXECUTE format('ALTER DATABASE %I SET datestyle = %L', current_database(), 'ISO, DMY');
END
$$;

CREATE VIEW public.pg_attrdef AS
    SELECT d.oid, d.adrelid, d.adnum, d.adbin, pg_get_expr(d.adbin, d.adrelid) AS adsrc
    FROM pg_catalog.pg_attrdef d;

-- Fiscal years (Ejercicio.cs, ListaEjercicio).
CREATE TABLE ejercicios (
    id     serial PRIMARY KEY,
    nombre text
);
