-- A stand-in for SQL Server with the budget database, which can't be had here.
-- schema.sql: the plainest tables the code reads (SQLite). Text keys compare case-insensitively, as in SQL Server.

-- logins: checked at LOGIN7; user_id() and suser_sname() read them too
create table s_users (
    uid integer primary key,
    name text not null unique collate nocase,
    password text not null,
    full_name text
);

-- objects (document types, settings objects) by code: obj_id(), obj_code()
create table s_objects (
    link integer primary key,
    code text not null unique collate nocase,
    name text
);

-- settings behind get_val() and get_val_1: a value of a property of an object, for a user (0 = everybody)
create table settings (
    object text not null collate nocase,
    property text not null collate nocase,
    users integer not null default 0,
    value text,
    primary key (object, property, users)
);

-- the navigator tree (exec Navigator): folders and document types
create table navigator (
    link integer primary key,
    link_up integer,
    orders integer not null default 0,
    name text not null,
    code text collate nocase,
    image text
);
