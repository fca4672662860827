-- QUAVALIO: default database ("ador2", conf.xml basedatos/nombre)
-- Loaded into an empty database: psql -v ON_ERROR_STOP=1 -d <db> -f <this file>.
-- Tables and columns are the ones the QUAVALIO code's SQL reads and writes; types follow how the
-- code writes and reads each value. Foreign keys only where the code deletes a parent row and leaves
-- its dependants to the database (ON DELETE CASCADE: a parcel's uses, a use's own rows; ON DELETE
-- SET NULL: what a deleted billing run or invoice had billed goes back to unbilled).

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

-- ---------------------------------------------------------------------------
-- Comunidad, ajustes y tareas
-- ---------------------------------------------------------------------------

CREATE TABLE comunidad (
    id                    serial PRIMARY KEY,
    clave_cador           integer,
    codigo_postal         text,
    domicilio             text,
    email                 text,
    id_estacion           integer,
    id_municipio          integer,
    id_zona_agroclimatica integer,
    nif                   text,
    nombre                text,
    password_email        text,
    puerto_smtp           integer,
    servidor_smtp         text,
    telefono              text,
    usuario_email         text
);

-- A single settings row (starting row below).
CREATE TABLE propiedades_soster (
    clave_inet                   text,
    debug                        boolean,
    dias_entrega                 integer,
    hora_limite                  time,
    ip_cador                     text,
    n_reintentos                 integer,
    nombre_cuenta                text,
    numcomunidad                 integer,
    passwordcador                text,
    puerto_cador                 integer,
    tfno_inet                    text,
    timer1                       integer,
    timer2                       integer,
    timer3                       integer,
    timer4                       integer,
    timer5                       integer,
    ultima_recepcion_concesiones date,
    usuario_inet                 text
);

CREATE TABLE task_ador (
    id            serial PRIMARY KEY,
    completada    boolean,
    fecha         timestamp,
    id_externo    integer,
    parametros    text,
    tabla_externa text,
    tipo_tarea    text
);

CREATE TABLE configuracion_votos (
    id             serial PRIMARY KEY,
    fintramo       numeric,
    initramo       numeric,
    nhas           numeric,
    nvotos         numeric,
    tipocalculo    text,
    tiporegla      text,
    tiposuperficie text
);

-- CADOR events; read here by CadorManager.GetListaSuceso (ListaCadorSuceso) and in "bases" by CadorSuceso.
CREATE TABLE sucesos (
    numero           serial PRIMARY KEY,
    descripcion      text,
    fecha            date,
    hora             time,
    peticion         integer,
    peticion_a_cador integer,
    tipo             integer
);


-- ---------------------------------------------------------------------------
-- Territorio y parcelas
-- ---------------------------------------------------------------------------

CREATE TABLE provincia (
    id               serial PRIMARY KEY,
    codigo_catastral text,
    nombre           text
);

CREATE TABLE municipio (
    id               serial PRIMARY KEY,
    codigo_catastral text,
    id_provincia     integer,
    nombre           text
);

CREATE TABLE paraje (
    id     serial PRIMARY KEY,
    nombre text
);

CREATE TABLE sector (
    id     serial PRIMARY KEY,
    nombre text
);

CREATE TABLE suelo (
    id               serial PRIMARY KEY,
    capacidad        text,
    crad             numeric,
    nombre           text,
    profundidad      text,
    punto_marchitez  text,
    ro_aparente      text,
    salinidad        text,
    unidad           text,
    vol_elem_gruesos text
);

CREATE TABLE finca (
    id     serial PRIMARY KEY,
    nombre text
);

CREATE TABLE parcela (
    id                     serial PRIMARY KEY,
    control_catastro       text,
    id_catastro            text,
    id_municipio           integer,
    id_paraje              integer,
    id_sector              integer,
    id_suelo               integer,
    id_usuario_propietario integer,
    notas                  text,
    parcela                text,
    poligono               text,
    precario               boolean,
    sector_catastro        text,
    subparcela             text,
    sup_catastral          numeric,
    sup_precario           numeric,
    sup_riego              numeric
);

CREATE TABLE historico_parcelas (
    id               serial PRIMARY KEY,
    fecha            date DEFAULT current_date,
    id_catastral     text,
    regante_actual   text,
    regante_anterior text,
    superficie       numeric,
    tipo_regante     text
);


-- ---------------------------------------------------------------------------
-- Usuarios, morosidad y bancos
-- ---------------------------------------------------------------------------

CREATE TABLE usuario (
    id                         serial PRIMARY KEY,
    administracion             boolean DEFAULT false,
    agua_cupo_mas              integer DEFAULT 0,
    agua_cupo_menos            integer DEFAULT 0,
    apellido1                  text,
    apellido2                  text,
    calle_numero               text,
    codigo_postal              text,
    codigo_usuario             integer,
    deuda                      numeric DEFAULT 0,
    email                      text,
    emitir_factura_electronica boolean DEFAULT false,
    esmoroso                   boolean DEFAULT false,
    fecha_moroso               date,
    horascompensacion          numeric,
    id_contable                text,
    id_estado_moroso           integer,
    id_municipio               integer,
    nif                        text,
    nombre                     text,
    notas                      text,
    segundo_telefono           text,
    servicio_riego             boolean DEFAULT false,
    telefono                   text,
    votos                      numeric(10,4),
    votos_equiparados          numeric(10,4),
    votos_riego                numeric(10,4)
);

CREATE TABLE datos_face (
    codigo        text,
    codigo_pais   text,
    codigo_postal text,
    direccion     text,
    id_usuario    integer,
    poblacion     text,
    provincia     text,
    tipo_codigo   text
);

CREATE TABLE sms_numeros (
    id         serial PRIMARY KEY,
    id_usuario integer,
    num_tfno   text
);

CREATE TABLE estado_moroso (
    id                 serial PRIMARY KEY,
    gastosdevolucion   numeric,
    nombre             text,
    recargo            text,
    texto_notificacion text
);

CREATE TABLE historia_moroso (
    id               serial PRIMARY KEY,
    deuda            numeric,
    docgenerado      boolean DEFAULT false,
    factura          text,
    fecha            date,
    id_estado_moroso integer,
    id_usuario       integer,
    pagado           boolean
);

-- id is the bank code, written by Banco.SaveBanco.
CREATE TABLE banco (
    id     text PRIMARY KEY,
    bic    text,
    nombre text
);

CREATE TABLE banco_usuario (
    id                  serial PRIMARY KEY,
    codigo_norma19      text,
    cuenta_corriente    text,
    digito_control      text,
    fecha_firma_mandato date,
    iban                text,
    id_banco            text,
    id_usuario          integer,
    mandatosepa         text,
    sucursal            text
);

CREATE TABLE banco_usuario_activo (
    id_banco_usuario integer
);

CREATE TABLE banco_comunidad (
    id               serial PRIMARY KEY,
    cuenta_contable  text,
    cuenta_corriente text,
    digito_control   text,
    iban             text,
    id_banco         text,
    id_comunidad     integer,
    principal        boolean,
    sucursal         text,
    sufijo           text
);

CREATE TABLE banco_comunidad_activo (
    id_banco_comunidad integer
);

CREATE TABLE emitido_primer_recibo (
    id                 serial PRIMARY KEY,
    fecha              date,
    id_banco_comunidad integer,
    id_banco_usuario   integer
);


-- ---------------------------------------------------------------------------
-- Usos de las parcelas
-- ---------------------------------------------------------------------------

CREATE TABLE uso (
    id                      serial PRIMARY KEY,
    fecha_alta              date,
    fecha_baja              date,
    id_finca                integer,
    id_parcela              integer REFERENCES parcela ON DELETE CASCADE,
    id_punto_hidrante       integer,
    id_usuario_agua         integer,
    id_usuario_arrendatario integer,
    id_usuario_gastos       integer,
    tipo                    text
);

CREATE TABLE uso_activo (
    id_uso integer REFERENCES uso ON DELETE CASCADE
);

-- uso_* rows share the id of their uso row (id_uso).
CREATE TABLE uso_agricola (
    coef_amortizacion         numeric,
    id_rel_tipo_riego_parcela integer,
    id_uso                    integer REFERENCES uso ON DELETE CASCADE,
    superficie                numeric
);

CREATE TABLE uso_precario (
    coef_amortizacion         numeric,
    id_rel_tipo_riego_parcela integer,
    id_uso                    integer REFERENCES uso ON DELETE CASCADE,
    superficie                numeric
);

CREATE TABLE uso_ganadero (
    descripcion      text,
    hect_equiparadas numeric,
    id_uso           integer REFERENCES uso ON DELETE CASCADE,
    nec_agua         integer
);

CREATE TABLE uso_industrial (
    descripcion      text,
    hect_equiparadas numeric,
    id_uso           integer REFERENCES uso ON DELETE CASCADE,
    nec_agua         integer
);

CREATE TABLE uso_urbano (
    clave_toma_urbana  text,
    descripcion        text,
    hect_equiparadas   numeric,
    id_uso             integer REFERENCES uso ON DELETE CASCADE,
    nec_agua           integer,
    nombre_toma_urbana text
);

-- The next six are named only by the UsoUsuario subclasses (UsoUsuarioAgua/Arrendatario/Gastos)
-- and by ContadorTomaManager.
CREATE TABLE rel_uso_usuario_agua (
    id         serial PRIMARY KEY,
    fecha_alta date,
    fecha_baja date,
    id_uso     integer,
    id_usuario integer
);

CREATE TABLE usuario_agua_activo (
    id_uso_usuario integer
);

CREATE TABLE rel_uso_usuario_arrendatario (
    id         serial PRIMARY KEY,
    fecha_alta date,
    fecha_baja date,
    id_uso     integer,
    id_usuario integer
);

CREATE TABLE usuario_arrendatario_activo (
    id_uso_usuario integer
);

CREATE TABLE rel_uso_usuario_gastos (
    id         serial PRIMARY KEY,
    fecha_alta date,
    fecha_baja date,
    id_uso     integer,
    id_usuario integer
);

CREATE TABLE usuario_gastos_activo (
    id_uso_usuario integer
);


-- ---------------------------------------------------------------------------
-- Sistemas de riego y plantaciones (id = rel_tipo_riego_parcela.id, written by the code)
-- ---------------------------------------------------------------------------

CREATE TABLE tipo_riego (
    id          serial PRIMARY KEY,
    descripcion text,
    riego       text
);

CREATE TABLE rel_tipo_riego_parcela (
    id            serial PRIMARY KEY,
    id_parcela    integer,
    id_tipo_riego integer
);

CREATE TABLE riego_aspersion (
    id                     integer PRIMARY KEY,
    altura                 numeric,
    bombeo                 boolean,
    caudal_nominal         integer,
    diametro_boq_grande    numeric,
    diametro_boq_peque     numeric,
    eficiencia             integer,
    inyeccion_fertilizante boolean,
    m_entre_aspersores     integer,
    m_entre_lineas         integer,
    presion_nominal        numeric,
    programador            boolean,
    triangular             boolean
);

CREATE TABLE riego_goteo (
    id               integer PRIMARY KEY,
    bombeo           boolean,
    caudal_nominal   numeric,
    descripcion      text,
    eficiencia       integer,
    goteros_hectarea integer,
    presion_nominal  numeric
);

CREATE TABLE riego_pivot (
    id                     integer PRIMARY KEY,
    altura_boquilla        numeric,
    bombeo                 boolean,
    eficiencia             integer,
    inyeccion_fertilizante boolean,
    longitud               integer,
    numero_torres          integer,
    tipo_boquilla          text
);

CREATE TABLE riego_ranger (
    id                     integer PRIMARY KEY,
    altura_boquilla        numeric,
    bombeo                 boolean,
    diametro_boquilla      numeric,
    eficiencia             integer,
    inyeccion_fertilizante boolean,
    longitud               integer,
    numero_torres          integer,
    tipo_boquilla          text
);

CREATE TABLE riego_surco (
    id               integer PRIMARY KEY,
    eficiencia       integer,
    escorrentia      boolean,
    esp_entre_surcos numeric,
    long_media_surco integer,
    pend_surco       numeric
);

CREATE TABLE riego_tablar (
    id                 integer PRIMARY KEY,
    ancho_tablar_medio integer,
    eficiencia         integer,
    escorrentia        boolean,
    long_tablar_medio  integer,
    pend_tablar_medio  numeric
);

CREATE TABLE plantacion_arbol (
    id                integer PRIMARY KEY,
    copa              numeric,
    distancia_arboles numeric,
    distancia_filas   numeric,
    tipo              text
);

CREATE TABLE plantacion_extensivo (
    id     integer PRIMARY KEY,
    altura numeric
);


-- ---------------------------------------------------------------------------
-- Cultivos, clima y necesidades hidricas
-- ---------------------------------------------------------------------------

CREATE TABLE tipo_cultivo (
    id          serial PRIMARY KEY,
    descripcion text,
    nombre      text
);

CREATE TABLE cultivo (
    id              serial PRIMARY KEY,
    descripcion     text,
    id_pac          text,
    id_tipo_cultivo integer,
    nombre          text
);

CREATE TABLE variedad (
    id     serial PRIMARY KEY,
    id_pac text,
    nombre text
);

CREATE TABLE rel_cultivo_variedad (
    id          serial PRIMARY KEY,
    bd_cultivos boolean,
    descripcion text,
    id_cultivo  integer,
    id_kc       integer,
    id_variedad integer
);

CREATE TABLE uso_cultivo (
    id                          serial PRIMARY KEY,
    etc                         numeric DEFAULT 0,
    fecha_nh                    date,
    fecha_siembra               date,
    id_cultivo                  integer,
    id_rel_estacion_cultivo     integer,
    id_rel_zona_regadio_cultivo integer,
    id_uso                      integer,
    id_uso_agricola             integer,
    nhb                         numeric DEFAULT 0,
    nhn                         numeric DEFAULT 0,
    precipitacion               numeric DEFAULT 0
);

CREATE TABLE uso_cultivo_precario (
    id              serial PRIMARY KEY,
    etc             numeric DEFAULT 0,
    fecha_nh        date,
    fecha_siembra   date,
    id_cultivo      integer,
    id_uso_precario integer,
    nhb             numeric DEFAULT 0,
    nhn             numeric DEFAULT 0,
    precipitacion   numeric DEFAULT 0
);

CREATE TABLE rel_uso_cultivo_mes_nh (
    id             serial PRIMARY KEY,
    etc            numeric,
    id_mes_nh      integer,
    id_uso_cultivo integer,
    nhb            numeric,
    nhn            numeric,
    precipitacion  numeric
);

CREATE TABLE rel_uso_cultivo_precario_mes_nh (
    id                      serial PRIMARY KEY,
    etc                     numeric,
    id_mes_nh               integer,
    id_uso_cultivo_precario integer,
    nhb                     numeric,
    nhn                     numeric,
    precipitacion           numeric
);

CREATE TABLE tipo_calculo (
    id          serial PRIMARY KEY,
    descripcion text,
    nombre      text
);

CREATE TABLE zona_agroclimatica (
    id                  serial PRIMARY KEY,
    descripcion         text,
    nombre              text,
    predefinido_en_ador boolean,
    tipo                text
);

CREATE TABLE estacion (
    id                  serial PRIMARY KEY,
    codigo              integer,
    elevacion           numeric,
    latitud             numeric,
    longitud            numeric,
    nombre              text,
    predefinido_en_ador boolean
);

CREATE TABLE zona_agroclimatica_estacion (
    id                    serial PRIMARY KEY,
    id_estacion           integer,
    id_zona_agroclimatica integer
);

CREATE TABLE rel_zona_regadio_cultivo (
    id                    serial PRIMARY KEY,
    fecha1                integer,
    fecha2                integer,
    fecha3                integer,
    fecha4                integer,
    fecha5                integer,
    id_cultivo            integer,
    id_tipo_calculo       integer,
    id_zona_agroclimatica integer
);

CREATE TABLE rel_estacion_cultivo (
    id          serial PRIMARY KEY,
    fecha1      integer,
    fecha2      integer,
    fecha3      integer,
    fecha4      integer,
    fecha5      integer,
    fecha6      integer,
    id_cultivo  integer,
    id_estacion integer,
    kc_f        numeric,
    kc_i        numeric,
    kc_m        numeric,
    krd_f       numeric,
    krd_ma      numeric,
    krd_mb      numeric
);

CREATE TABLE kc_fao (
    id_uso_cultivo integer,
    kc1            numeric,
    kc2            numeric,
    kc3            numeric,
    kc4            numeric,
    kc5            numeric
);

CREATE TABLE kc_mes (
    id_uso_cultivo integer,
    kc1            numeric,
    kc10           numeric,
    kc11           numeric,
    kc12           numeric,
    kc2            numeric,
    kc3            numeric,
    kc4            numeric,
    kc5            numeric,
    kc6            numeric,
    kc7            numeric,
    kc8            numeric,
    kc9            numeric
);

CREATE TABLE kc_fao_general (
    id_rel_zona_regadio_cultivo integer,
    kc1                         numeric,
    kc2                         numeric,
    kc3                         numeric,
    kc4                         numeric,
    kc5                         numeric
);

CREATE TABLE kc_mes_general (
    id_rel_zona_regadio_cultivo integer,
    kc1                         numeric,
    kc10                        numeric,
    kc11                        numeric,
    kc12                        numeric,
    kc2                         numeric,
    kc3                         numeric,
    kc4                         numeric,
    kc5                         numeric,
    kc6                         numeric,
    kc7                         numeric,
    kc8                         numeric,
    kc9                         numeric
);

CREATE TABLE kc_referencia (
    dia_juliano             integer,
    id_rel_estacion_cultivo integer,
    kc                      numeric
);

CREATE TABLE clima_diario (
    dia_juliano      integer,
    et0              numeric,
    fecha            date,
    id_estacion      integer,
    precipitacion    numeric,
    temperatura      numeric,
    velocidad_viento numeric
);

CREATE TABLE nec_hidricas_actuales (
    id                      serial PRIMARY KEY,
    dia_juliano             integer,
    etc                     numeric,
    id_clima_diario         integer,
    id_rel_estacion_cultivo integer,
    id_uso_cultivo          integer,
    nh                      integer,
    nh_brutas               numeric,
    precipitacion           integer
);

CREATE TABLE nec_hidricas_historicas (
    id                      serial PRIMARY KEY,
    dia_juliano             integer,
    etc                     numeric,
    id_clima_historico      integer,
    id_rel_estacion_cultivo integer,
    id_uso_cultivo          integer,
    nh                      numeric,
    nh_brutas               numeric,
    precipitacion           numeric
);


-- ---------------------------------------------------------------------------
-- Red hidraulica
-- ---------------------------------------------------------------------------

CREATE TABLE tipo_agua (
    id     serial PRIMARY KEY,
    nombre text
);

CREATE TABLE zona_che (
    id                         serial PRIMARY KEY,
    dias_entrega               integer,
    dias_renuncia              integer,
    hora_limite_peticion_cador time,
    hora_limite_renuncia_cador time,
    nombre                     text
);

CREATE TABLE unidad_gestion (
    id                 serial PRIMARY KEY,
    caudal_max         numeric,
    cupo               integer,
    hora_comienzo      time,
    hora_fin           time,
    hora_inicio_che    time,
    horas_servicio     integer,
    id_configuracion_votos integer,
    id_tipo_agua       integer,
    id_zona_che        integer,
    niveles_contadores integer,
    nombre             text,
    tipo               text
);

CREATE TABLE elemento_red_hidraulica (
    id          serial PRIMARY KEY,
    descripcion text,
    tipo        text
);

CREATE TABLE material_elemento_red (
    id          serial PRIMARY KEY,
    descripcion text,
    nombre      text
);

CREATE TABLE linea_hidraulica (
    id                serial PRIMARY KEY,
    descripcion       text,
    id_elemento_red   integer,
    id_material       integer,
    id_unidad_gestion integer,
    longitud          numeric,
    nombre            text,
    pos_x_nodo        integer,
    pos_y_nodo        integer,
    tipo_linea        text
);

-- id_compuesta is never written by the code, only read as id_compuesta::integer (InformeGantt).
CREATE TABLE grafo_red (
    id_compuesta text,
    inferior     integer,
    superior     integer
);

-- linea_* rows share the id of their linea_hidraulica row (id_linea).
CREATE TABLE linea_alta (
    capacidad       numeric,
    diametro        numeric,
    id_linea        integer,
    presion_nominal numeric
);

CREATE TABLE linea_baja (
    capacidad numeric,
    diametro  numeric,
    id_linea  integer,
    pendiente numeric
);

CREATE TABLE linea_bombeo (
    caudal        numeric,
    electrificado boolean,
    id_linea      integer,
    numero_grupos integer,
    potencia      integer,
    presion       numeric
);

CREATE TABLE linea_canal (
    base      numeric,
    capacidad numeric,
    id_linea  integer,
    maxcalado numeric,
    pendiente numeric,
    talud     numeric
);

CREATE TABLE linea_embalse (
    capacidad numeric,
    id_linea  integer
);

CREATE TABLE linea_aforador (
    capacidad numeric,
    id_linea  integer,
    tipo      text
);

CREATE TABLE linea_contador (
    id_linea integer
);

CREATE TABLE linea_toma (
    clave_toma_agricola   text,
    clave_toma_industrial text,
    denominacion          text,
    id_linea              integer
);

CREATE TABLE elemento_secundario (
    id          serial PRIMARY KEY,
    descripcion text,
    tipo        text
);

-- secundario_* rows share the id of their secundario_linea row (id_secundario_linea).
CREATE TABLE secundario_linea (
    id                       serial PRIMARY KEY,
    id_elemento_secundario   integer,
    id_linea_hidraulica      integer,
    id_material_elemento_red integer,
    nombre                   text,
    orden_linea              integer
);

CREATE TABLE secundario_toma (
    caudal_maximo       numeric,
    contador            boolean,
    descripcion         text,
    forma_calculo       text,
    id_secundario_linea integer,
    limitador_caudal    boolean,
    nombre_telecontrol  text,
    presion_maxima      numeric,
    presion_nominal     numeric,
    regulador_presion   boolean
);

CREATE TABLE secundario_arqueta (
    descripcion         text,
    id_secundario_linea integer
);

CREATE TABLE secundario_regulador (
    descripcion         text,
    id_secundario_linea integer,
    presion_nominal     numeric
);

CREATE TABLE secundario_sifon (
    descripcion         text,
    id_secundario_linea integer
);

CREATE TABLE secundario_valvula (
    descripcion         text,
    id_secundario_linea integer
);

CREATE TABLE secundario_ventosa (
    descripcion         text,
    id_secundario_linea integer
);

-- hora_inicio/hora_fin are free text from the client (may be empty).
CREATE TABLE punto_hidrante (
    id                 serial PRIMARY KEY,
    caudal_maximo      numeric,
    contador           boolean DEFAULT false,
    descripcion        text,
    hora_fin           text,
    hora_inicio        text,
    id_recorrido       integer,
    id_secundario_toma integer,
    limitador_caudal   boolean DEFAULT false,
    nombre             text,
    nombre_telecontrol text,
    orden_hidrante     integer,
    presion_maxima     numeric,
    presion_nominal    numeric,
    regulador_presion  boolean DEFAULT false,
    tipo_hidrante      text,
    tipo_lectura       text
);

CREATE TABLE rel_hidrante_parcela (
    idhidranteparcela serial PRIMARY KEY,
    idparcela         integer,
    idpuntohidrante   integer
);

CREATE TABLE recorrido (
    id     serial PRIMARY KEY,
    nombre text
);

CREATE TABLE rel_recorrido_hidrante (
    id              serial PRIMARY KEY,
    id_pto_hidrante integer,
    id_recorrido    integer,
    n_orden         integer
);


-- ---------------------------------------------------------------------------
-- Formulas de caudal de los hidrantes
-- ---------------------------------------------------------------------------

CREATE TABLE formula (
    id          serial PRIMARY KEY,
    descripcion text
);

CREATE TABLE tipo_dato_formula (
    id   serial PRIMARY KEY,
    tipo text
);

CREATE TABLE operacion (
    id        serial PRIMARY KEY,
    operacion text
);

CREATE TABLE definicion_formula (
    id           serial PRIMARY KEY,
    constante    numeric,
    id_formula   integer REFERENCES formula ON DELETE CASCADE,
    id_operacion integer,
    id_tipo      integer,
    orden        integer,
    variable     integer
);

CREATE TABLE rel_hidrante_formula (
    fecha_alta  date,
    id_formula  integer REFERENCES formula ON DELETE CASCADE,
    id_hidrante integer
);


-- ---------------------------------------------------------------------------
-- Contadores y lecturas
-- ---------------------------------------------------------------------------

CREATE TABLE contador_punto_hidrante (
    id                serial PRIMARY KEY,
    activo            boolean,
    fecha_baja        date,
    fecha_instalacion date,
    id_punto_hidrante integer
);

CREATE TABLE lectura_punto_hidrante (
    id                                 serial PRIMARY KEY,
    fecha_lectura                      date,
    id_consumo_total_lecturas_contador integer,
    id_contador_punto_hidrante         integer,
    lectura_contador                   bigint,
    numero_lectura                     integer
);

CREATE TABLE incidencia_contador_punto_hidrante (
    id                         serial PRIMARY KEY,
    descripcion                text,
    fecha                      date,
    id_contador_punto_hidrante integer,
    nombre                     text
);

CREATE TABLE consumo_total_lecturas_contador (
    id            serial PRIMARY KEY,
    consumo_total bigint,
    fecha_fin     date,
    fecha_inicio  date
);

-- id is tested for null after an outer join (ContadorPuntoHidrante).
CREATE TABLE lecturas_punto_hidrante_consumo_total_lecturas (
    id                       serial PRIMARY KEY,
    id_consumo_total_lectura integer,
    id_lectura               integer
);

CREATE TABLE consumo_uso_contador (
    id                                 serial PRIMARY KEY,
    fecha_fin                          date,
    fecha_inicio                       date,
    id_consumo_total_lecturas_contador integer,
    id_factura                         integer,
    id_uso                             integer,
    volumen_consumo                    numeric
);

CREATE TABLE contador_toma (
    id                serial PRIMARY KEY,
    activo            boolean,
    fecha_baja        date,
    fecha_instalacion date,
    id_toma           integer,
    virtual           boolean
);

CREATE TABLE lectura_toma (
    id               serial PRIMARY KEY,
    fecha_lectura    date,
    id_contador_toma integer,
    lectura_contador bigint,
    numero_lectura   integer
);

CREATE TABLE incidencia_contador_toma (
    id               serial PRIMARY KEY,
    descripcion      text,
    fecha            date,
    id_contador_toma integer,
    nombre           text
);


-- ---------------------------------------------------------------------------
-- Peticiones, concesiones y CADOR
-- ---------------------------------------------------------------------------

CREATE TABLE peticion (
    id                serial PRIMARY KEY,
    caudal            numeric,
    consumo_total     integer,
    fecha_fin_uso     date,
    fecha_inicio_uso  date,
    fecha_peticion    date,
    hora_fin_uso      time,
    hora_inicio_uso   time,
    id_unidad_gestion integer,
    observaciones     text
);

CREATE TABLE rel_peticion_uso (
    id            serial PRIMARY KEY,
    consumo_total numeric,
    dias_uso      integer,
    horas_uso     numeric,
    id_peticion   integer,
    id_uso        integer
);

CREATE TABLE concesion (
    id                serial PRIMARY KEY,
    caudal_concedido  numeric,
    consumo_concedido integer,
    fecha             date,
    fecha_fin_uso     date,
    fecha_inicio_uso  date,
    hora_fin_uso      time,
    hora_inicio_uso   time,
    id_factura        integer,
    id_gasto_ha_riego integer,
    id_peticion       integer DEFAULT 0, -- no insert writes it; 0, not NULL, so 'peticion.id not in (select id_peticion from concesion)' can be true
    idagrupada        integer,
    nofestivo         boolean,
    numero_vale       text,
    observaciones     text,
    riego_todo_dia    boolean,
    servicio_riego    boolean
);

CREATE TABLE rel_concesion_uso (
    id            serial PRIMARY KEY,
    consumo_total numeric,
    dias_uso      integer,
    horas_uso     numeric,
    id_concesion  integer,
    id_factura    integer,
    id_uso        integer
);

CREATE TABLE concesion_verificada (
    id               serial PRIMARY KEY,
    caudal_consumido numeric,
    consumo_total    integer,
    fecha            date,
    fecha_fin_uso    date,
    fecha_inicio_uso date,
    hora_fin_uso     time,
    hora_inicio_uso  time,
    id_concesion     integer,
    id_factura       integer,
    observaciones    text
);

CREATE TABLE rel_concesion_verificada_uso (
    id                      serial PRIMARY KEY,
    consumo_total           numeric,
    dias_uso                integer,
    horas_uso               numeric,
    id_concesion_verificada integer,
    id_factura              integer,
    id_uso                  integer
);

CREATE TABLE peticiones_a_cador (
    id                 serial PRIMARY KEY,
    cantidad_calculada numeric,
    cantidad_concedida numeric,
    cantidad_pedida    numeric,
    clave_pk           text,
    denominacion       text,
    enviada            boolean,
    fecha_creada       date,
    fecha_enviada      date,
    fecha_modificada   date,
    fecha_se_quiere    date,
    renunciada         boolean,
    supervisada        boolean,
    tipouso            text
);

CREATE TABLE peticiones_a_telnoren (
    id                 serial PRIMARY KEY,
    cantidad_concedida integer,
    cantidad_pedida    integer,
    clave_pk           text,
    denominacion       text,
    fecha_enviada      date,
    fecha_se_quiere    date,
    renunciada         boolean,
    tipouso            text
);


-- ---------------------------------------------------------------------------
-- Facturacion y derramas
-- ---------------------------------------------------------------------------

CREATE TABLE precio_agua (
    id           serial PRIMARY KEY,
    hora_fin     time,
    hora_inicio  time,
    id_tipo_agua integer,
    precio       numeric,
    tipo_dia     text,
    tipo_uso     text
);

CREATE TABLE facturacion (
    id                        serial PRIMARY KEY,
    completo_email            boolean DEFAULT false,
    coniva                    boolean,
    enviada_contabilidad      boolean,
    enviar_por_email          boolean DEFAULT false,
    fecha_emision             date,
    fecha_fin                 date,
    fecha_inicio              date,
    fecha_segundo_vencimiento date,
    fecha_vencimiento         date,
    nombre                    text,
    norma_19                  boolean,
    recibos                   boolean
);

CREATE TABLE factura (
    id                serial PRIMARY KEY,
    consumo_total     numeric,
    electronica       boolean DEFAULT false,
    enviada_email     boolean DEFAULT false,
    id_facturacion    integer REFERENCES facturacion ON DELETE CASCADE,
    id_usuario        integer,
    importe_consumo   numeric,
    importe_gasto     numeric,
    iva               numeric DEFAULT 0,
    numero            integer,
    porcentaje        integer DEFAULT 0,
    total_factura     numeric,
    usuario_con_email boolean
);

CREATE TABLE rel_concesion_factura (
    id          serial PRIMARY KEY,
    consumo     integer,
    id_factura  integer REFERENCES factura ON DELETE CASCADE,
    importe     numeric,
    m3_ha       numeric,
    precio_agua numeric,
    tipo_agua   text,
    tipo_uso    text
);

CREATE TABLE rel_consumo_contador_factura (
    id          serial PRIMARY KEY,
    consumo     integer,
    id_factura  integer REFERENCES factura ON DELETE CASCADE,
    importe     numeric,
    m3_ha       numeric,
    precio_agua numeric,
    tipo_agua   text,
    tipo_uso    text
);

-- Billed concession and meter use rows hold the id of their invoice line (the two tables above),
-- not of the invoice: an invoice deleted with its lines leaves them unbilled.
ALTER TABLE rel_concesion_uso ADD FOREIGN KEY (id_factura) REFERENCES rel_concesion_factura ON DELETE SET NULL;
ALTER TABLE consumo_uso_contador ADD FOREIGN KEY (id_factura) REFERENCES rel_consumo_contador_factura ON DELETE SET NULL;

CREATE TABLE gasto_especial (
    id                  serial PRIMARY KEY,
    aplicacion_derrama  text,
    cuenta_contabilidad text,
    descripcion         text,
    id_facturacion      integer REFERENCES facturacion ON DELETE SET NULL,
    nombre              text,
    precio_hectarea     numeric,
    tipo_pagador        text
);

CREATE TABLE gasto_aplicacion (
    id                serial PRIMARY KEY,
    caso_especial     boolean,
    id_factura        integer REFERENCES factura ON DELETE SET NULL,
    id_gasto_especial integer,
    id_uso            integer,
    total_gasto       numeric
);

CREATE TABLE gasto_especial_usuario (
    id                  serial PRIMARY KEY,
    cuenta_contabilidad text,
    descripcion         text,
    id_facturacion      integer REFERENCES facturacion ON DELETE SET NULL,
    nombre              text
);

CREATE TABLE gasto_aplicacion_usuario (
    id                        serial PRIMARY KEY,
    cantidad                  numeric,
    concepto                  text,
    id_factura                integer REFERENCES factura ON DELETE SET NULL,
    id_gasto_especial_usuario integer,
    id_usuario                integer,
    precio                    numeric,
    total                     numeric
);

CREATE TABLE gasto_especial_parcela (
    id                  serial PRIMARY KEY,
    aplicacion_derrama  text,
    cantidad_fija       numeric,
    cantidad_hectarea   numeric,
    cuenta_contabilidad text,
    descripcion         text,
    id_facturacion      integer REFERENCES facturacion ON DELETE SET NULL,
    nombre              text
);

CREATE TABLE gasto_aplicacion_parcela (
    id                        serial PRIMARY KEY,
    id_factura                integer REFERENCES factura ON DELETE SET NULL,
    id_gasto_especial_parcela integer,
    id_parcela                integer,
    total_gasto               numeric
);

CREATE TABLE gasto_especial_consumo (
    id                  serial PRIMARY KEY,
    cuenta_contabilidad text,
    descripcion         text,
    fecha_fin           date,
    fecha_inicio        date,
    filtrounidades      text,
    id_facturacion      integer REFERENCES facturacion ON DELETE SET NULL,
    nombre              text,
    tipo_consumo        text
);

CREATE TABLE tramo_consumo_derrama (
    id                        serial PRIMARY KEY,
    id_gasto_especial_consumo integer,
    limite_inferior           integer,
    limite_superior           integer,
    precio                    numeric,
    tipo_gasto                text,
    tipo_precio               text
);

CREATE TABLE gasto_aplicacion_consumo (
    id                       serial PRIMARY KEY,
    concepto                 text,
    consumo                  numeric,
    descripcion              text,
    hectareas                numeric,
    hectareas_totales_m3     numeric,
    id_factura               integer REFERENCES factura ON DELETE SET NULL,
    id_tramo_consumo_derrama integer,
    id_usuario               integer,
    precio_m3                numeric,
    total                    numeric
);

CREATE TABLE gasto_especial_ha_riego (
    id                  serial PRIMARY KEY,
    cuenta_contabilidad text,
    descripcion         text,
    fecha_fin           date,
    fecha_inicio        date,
    id_facturacion      integer REFERENCES facturacion ON DELETE SET NULL,
    nombre              text,
    precio              numeric,
    tipo                text
);

CREATE TABLE gasto_aplicacion_ha_riego (
    id         serial PRIMARY KEY,
    id_factura integer REFERENCES factura ON DELETE SET NULL,
    id_gasto   integer,
    id_usuario integer,
    superficie numeric,
    total      numeric
);

-- ---------------------------------------------------------------------------
-- Starting rows
-- ---------------------------------------------------------------------------

-- The community's own row (Comunidad.LoadComunidad reads the first row; puerto_smtp must be set).
INSERT INTO comunidad (nombre, puerto_smtp) VALUES ('Comunidad de Regantes', 587);

-- Debtor states: 1 is every user's state until UsuarioManager.SetMoroso moves it up, one step a
-- call, to 4 at most; EstadoMorosoManager.CreateDocMoroso fills the letter template of the
-- state, read from upload/.
INSERT INTO estado_moroso (nombre, texto_notificacion, gastosdevolucion, recargo) VALUES
    ('No moroso', '', '0', '0'),
    ('Primer aviso', 'moroso_aviso1.docx', '3', '5'),
    ('Segundo aviso', 'moroso_aviso2.docx', '6', '10'),
    ('Tercer aviso', 'moroso_aviso3.docx', '9', '20');

-- The irrigation types a parcel's equipment is recorded under: each Riego* class finds its type by
-- the name in its Riego*_conf.xml (tipo_riego/denominacion).
INSERT INTO tipo_riego (riego, descripcion) VALUES ('Aspersión', 'Riego por aspersión'),
    ('Goteo', 'Riego por goteo'), ('Pivot', 'Pívot'), ('Ranger', 'Ranger (lateral de avance)'),
    ('Surco', 'Riego por surcos'), ('Tablar', 'Riego por tablares');

-- The single settings row that CadorPropiedades.Load/Update read and update (never inserted by
-- the code); every numeric field and debug must be set. The CADOR
-- address points at this machine.
INSERT INTO propiedades_soster (numcomunidad, ip_cador, puerto_cador, passwordcador, dias_entrega,
    n_reintentos, timer1, timer2, timer3, timer4, timer5, debug, ultima_recepcion_concesiones,
    clave_inet, usuario_inet, tfno_inet, nombre_cuenta)
VALUES (1, '127.0.0.1', 0, '', 0, 0, 0, 0, 0, 0, 0, false, current_date, '', '', '', '');

-- Read-only catalogues of the flow formulas (Formula.CreateStringDefinicionFormula switches on
-- these type names; the operations are the arithmetic the formula text is evaluated with).
INSERT INTO tipo_dato_formula (tipo) VALUES ('OPERACIÓN'), ('CONSTANTE'), ('VARIABLE'), ('SEÑAL');
INSERT INTO operacion (operacion) VALUES ('+'), ('-'), ('*'), ('/'), ('('), (')');

-- Network catalogues. Each line class looks up its element row by the type named in its
-- Linea*_conf.xml (LoadLinea/DeleteLinea switch on these names); the secondary elements likewise
-- (SecundarioLineaManager.LoadElemento), and SecundarioTomaManager.SaveSecundarioToma types the
-- intakes that feed hydrants as 'hidrante'. A line or secondary element given no material, and a
-- line given no management unit, falls back to the row named '<Sin asignar>'
-- (MaterialElementoRed_conf.xml, LineaHidraulica_conf.xml).
INSERT INTO elemento_red_hidraulica (tipo, descripcion) VALUES ('aforador', 'Aforador'),
    ('tuberiaalta', 'Tubería de alta presión'), ('tuberiabaja', 'Tubería de baja presión'),
    ('bombeo', 'Bombeo'), ('canal', 'Canal'), ('contador', 'Contador'), ('embalse', 'Embalse'),
    ('toma', 'Toma');
INSERT INTO elemento_secundario (tipo, descripcion) VALUES ('arqueta', 'Arqueta'),
    ('regulador', 'Regulador'), ('sifon', 'Sifón'), ('toma', 'Toma'), ('valvula', 'Válvula'),
    ('ventosa', 'Ventosa'), ('hidrante', 'Hidrante');
INSERT INTO material_elemento_red (nombre, descripcion) VALUES ('<Sin asignar>', '');
INSERT INTO unidad_gestion (nombre, tipo, caudal_max, hora_comienzo, hora_fin, horas_servicio,
    niveles_contadores, cupo, hora_inicio_che) VALUES ('<Sin asignar>', '', 0, '00:00', '00:00', 0, 1, 0, '08:00');

-- The CHE zone a management unit belongs to (UnidadGestion.SetIdZonaCHE requires an existing row;
-- ZonaCHEManager only reads them).
INSERT INTO zona_che (nombre, dias_entrega, dias_renuncia, hora_limite_peticion_cador,
    hora_limite_renuncia_cador) VALUES ('Zona regable', 1, 1, '12:00', '12:00');

-- The agro-climatic irrigation zones ADOR ships (ZonaRegadioManager only lists them; the crops'
-- phenological dates and general Kc are recorded per zone).
INSERT INTO zona_agroclimatica (nombre, descripcion, tipo, predefinido_en_ador) VALUES
    ('Valle del Ebro', 'Depresión central del Ebro', 'Semiárida', true),
    ('Somontano', 'Piedemonte prepirenaico', 'Subhúmeda', true);

-- The community's crops are the water-needs catalogue's (cultivos_ador.sql, variedad) under the
-- same ids and names, since a sown crop's name is read there by its id (UsoCultivo.LoadUsoCultivo);
-- crops saved later are numbered after them.
INSERT INTO cultivo (id, nombre) VALUES (1, 'Maíz'), (2, 'Alfalfa'), (3, 'Olivo'), (4, 'Cebada');
SELECT setval('cultivo_id_seq', 4);
