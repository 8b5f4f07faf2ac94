-- Stand-in for the SQL Server built-ins that the parts' SQL uses, defined in PostgreSQL for the data stand-in
-- (the syntax PostgreSQL lacks is rewritten by Ufida.T.EAP.Dal.Common.SqlRewriter). Loaded by scripts/db.sh on
-- every start: every definition may run again.

create or replace function isnull(a anycompatible, b anycompatible) returns anycompatible
  language sql immutable as 'select coalesce(a, b)';

create or replace function getdate() returns timestamp
  language sql stable as 'select localtimestamp';

-- len ignores trailing blanks
create or replace function len(s text) returns int
  language sql immutable as 'select length(rtrim(s))';

create or replace function charindex(find text, s text) returns int
  language sql immutable as 'select strpos(s, find)';
create or replace function charindex(find text, s text, start int) returns int
  language sql immutable as
  'select case when strpos(substr(s, greatest(start, 1)), find) = 0 then 0
               else strpos(substr(s, greatest(start, 1)), find) + greatest(start, 1) - 1 end';

create or replace function newid() returns uuid
  language sql volatile as 'select gen_random_uuid()';

-- the date part comes quoted: the rewriter turns dateadd(day, ...) into dateadd('day', ...)
create or replace function sqlserver_datepart_unit(part text) returns text
  language sql immutable as
  $$select case lower(part) when 'yy' then 'year' when 'yyyy' then 'year' when 'qq' then 'quarter'
      when 'q' then 'quarter' when 'mm' then 'month' when 'm' then 'month' when 'dd' then 'day' when 'd' then 'day'
      when 'wk' then 'week' when 'ww' then 'week' when 'hh' then 'hour' when 'mi' then 'minute' when 'n' then 'minute'
      when 'ss' then 'second' when 's' then 'second' when 'dy' then 'doy' when 'dayofyear' then 'doy'
      when 'dw' then 'dow' when 'weekday' then 'dow' else lower(part) end$$;

create or replace function dateadd(part text, n int, d timestamp) returns timestamp
  language sql immutable as
  $$select case sqlserver_datepart_unit(part) when 'quarter' then d + make_interval(months => 3 * n)
      when 'week' then d + make_interval(weeks => n)
      else d + (n || ' ' || sqlserver_datepart_unit(part))::interval end$$;

-- datediff counts the boundaries crossed, as SQL Server does
create or replace function datediff(part text, a timestamp, b timestamp) returns int
  language sql immutable as
  $$select case sqlserver_datepart_unit(part)
      when 'year' then (extract(year from b) - extract(year from a))::int
      when 'quarter' then ((extract(year from b) - extract(year from a)) * 4 + extract(quarter from b) - extract(quarter from a))::int
      when 'month' then ((extract(year from b) - extract(year from a)) * 12 + extract(month from b) - extract(month from a))::int
      when 'week' then ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7
      when 'day' then b::date - a::date
      when 'hour' then (extract(epoch from date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
      when 'minute' then (extract(epoch from date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
      else extract(epoch from date_trunc('second', b) - date_trunc('second', a))::int end$$;

create or replace function datepart(part text, d timestamp) returns int
  language sql immutable as
  $$select case sqlserver_datepart_unit(part) when 'dow' then extract(dow from d)::int + 1
      else date_part(sqlserver_datepart_unit(part), d)::int end$$;

create or replace function year(d timestamp) returns int language sql immutable as 'select extract(year from d)::int';
create or replace function month(d timestamp) returns int language sql immutable as 'select extract(month from d)::int';
create or replace function day(d timestamp) returns int language sql immutable as 'select extract(day from d)::int';

-- + between strings joins them
do $$begin
  if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'text'::regtype and oprright = 'text'::regtype) then
    create operator + (leftarg = text, rightarg = text, function = textcat);
  end if;
end$$;

-- A parameter beside another type in a CASE (case when @p is null or @p = '' then 99 else @p end): SQL Server converts
-- the text to the other branch's type; SqlRewriter writes the branch as sqlserver_as(other, cast(@p as text)).
create or replace function sqlserver_as(template anyelement, value text) returns anyelement
  language plpgsql stable as
  $$begin
    execute format('select %L::%s', value, pg_typeof(template)) into template;
    return template;
  end$$;

-- LIKE over a number compares its text, as SQL Server converts it (ispost like @ispost, isPeriodBegin like '%')
create or replace function sqlserver_like(a bigint, b text) returns boolean language sql immutable as 'select a::text like b';
do $$begin
  if not exists (select 1 from pg_operator where oprname = '~~' and oprleft = 'bigint'::regtype and oprright = 'text'::regtype) then
    create operator ~~ (leftarg = bigint, rightarg = text, function = sqlserver_like);
  end if;
end$$;

-- The catalogue the given SQL asks whether a table exists (if exists (select name from sysobjects where id = object_id(N'T')
-- and OBJECTPROPERTY(id, N'IsUserTable') = 1) ...): the relations of this database, and their constraints (a column's default is
-- none in PostgreSQL)
create or replace view sysobjects as
  select c.oid::bigint as id, c.relname::varchar as name, case c.relkind when 'r' then 'U' when 'v' then 'V' else c.relkind::text end as xtype
  from pg_class c join pg_namespace n on n.oid = c.relnamespace where n.nspname not in ('pg_catalog', 'information_schema')
  union all
  select k.oid::bigint, k.conname::varchar, case k.contype when 'p' then 'PK' when 'u' then 'UQ' when 'f' then 'F' when 'c' then 'C' else k.contype::text end
  from pg_constraint k join pg_namespace n on n.oid = k.connamespace where k.conrelid <> 0 and n.nspname not in ('pg_catalog', 'information_schema');
create or replace function object_id(name text) returns bigint
  language sql stable as 'select to_regclass(name)::oid::bigint';
-- the columns of a table and their types (select syscolumns.name ... from syscolumns, systypes where syscolumns.xusertype =
-- systypes.xusertype and syscolumns.id = object_id('T')), SQL Server's timestamp (a row version) is none of PostgreSQL's, whose
-- timestamp is SQL Server's datetime; columnproperty(object_id('T'), column, 'isidentity'): an identity or serial column
create or replace view syscolumns as
  select a.attrelid::bigint as id, a.attname::varchar as name, a.atttypid::bigint as xusertype, case when a.attnotnull then 0 else 1 end as isnullable,
    a.attlen::int as length, a.attnum::int as colid from pg_attribute a where a.attnum > 0 and not a.attisdropped;
-- the constraints of a table (select c.name from sysconstraints a join syscolumns b on a.colid = b.colid and a.id = b.id join sysobjects c
-- on a.constid = c.id where a.id = object_id('T')): each with its column, 0 for one over several columns
create or replace view sysconstraints as
  select k.oid::bigint as constid, k.conrelid::bigint as id, case when array_length(k.conkey, 1) = 1 then k.conkey[1]::int else 0 end as colid
  from pg_constraint k where k.conrelid <> 0;
create or replace view systypes as
  select t.oid::bigint as xusertype, case t.typname when 'timestamp' then 'datetime' else t.typname::varchar end as name from pg_type t;
create or replace function columnproperty(id bigint, column_name text, property text) returns int
  language sql stable as
  $$select case when lower(property) = 'isidentity' then (select case when a.attidentity <> '' or pg_get_serial_sequence(id::oid::regclass::text, column_name) is not null
    then 1 else 0 end from pg_attribute a where a.attrelid = id::oid and a.attname = column_name) end$$;
create or replace function objectproperty(id bigint, property text) returns int
  language sql stable as
  $$select case when lower(property) = 'isusertable' then (select case when relkind = 'r' then 1 else 0 end from pg_class where oid = id::oid) end$$;

-- a date plus or minus a number of days (getdate()+1, voucherdate - 30), as SQL Server counts it
create or replace function sqlserver_adddays(d timestamp, n numeric) returns timestamp
  language sql immutable as $$select d + n * interval '1 day'$$;
create or replace function sqlserver_subdays(d timestamp, n numeric) returns timestamp
  language sql immutable as $$select d - n * interval '1 day'$$;
do $$begin
  if not exists (select 1 from pg_operator where oprname = '+' and oprleft = 'timestamp'::regtype and oprright = 'numeric'::regtype) then
    create operator + (leftarg = timestamp, rightarg = numeric, function = sqlserver_adddays);
    create operator - (leftarg = timestamp, rightarg = numeric, function = sqlserver_subdays);
  end if;
end$$;

-- isnull(number, '') takes '' as 0, as SQL Server converts it
create or replace function isnull(a bigint, b text) returns bigint
  language sql immutable as $$select coalesce(a, case when trim(b) = '' then 0 else b::bigint end)$$;
create or replace function isnull(a smallint, b text) returns smallint
  language sql immutable as $$select coalesce(a, case when trim(b) = '' then 0 else b::smallint end)$$;
create or replace function isnull(a int, b text) returns int
  language sql immutable as $$select coalesce(a, case when trim(b) = '' then 0 else b::int end)$$;
create or replace function isnull(a numeric, b text) returns numeric
  language sql immutable as $$select coalesce(a, case when trim(b) = '' then 0 else b::numeric end)$$;
-- isnull(text, number) (a tax rate kept as an enum item's name, divided by 100) as the number SQL Server converts the text to;
-- isnull(text, '') stays text
create or replace function isnull(a varchar, b int) returns numeric
  language sql immutable as $$select coalesce(nullif(trim(a), '')::numeric, b)$$;
create or replace function isnull(a varchar, b text) returns varchar
  language sql immutable as $$select coalesce(a, b)$$;

-- a number times a number kept as text (ExpiredRpt's quantity times InventoryPrice.InvSCost1), as SQL Server converts the text
create or replace function sqlserver_times(a numeric, b text) returns numeric language sql immutable as 'select a * b::numeric';
do $$begin
  if not exists (select 1 from pg_operator where oprname = '*' and oprleft = 'numeric'::regtype and oprright = 'text'::regtype) then
    create operator * (leftarg = numeric, rightarg = text, function = sqlserver_times);
  end if;
end$$;

-- a number between a text parameter and a number (currentperiod between @period and 99): SQL Server converts the text
create or replace function sqlserver_ge(a int, b text) returns boolean language sql immutable as 'select a >= b::int';
do $$begin
  if not exists (select 1 from pg_operator where oprname = '>=' and oprleft = 'int'::regtype and oprright = 'text'::regtype) then
    create operator >= (leftarg = int, rightarg = text, function = sqlserver_ge);
  end if;
end$$;
