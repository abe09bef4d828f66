-- A stand-in for SQL Server with the budget database, which can't be had here.
-- set_val: stores a setting's value for a user (0: the current user's own value, as get_val reads it back).
-- params: @cObj varchar, @cProp varchar, @nUser int = 0, @cValue varchar = NULL
insert or replace into settings (object, property, users, value)
values (@cObj, @cProp, case when ifnull(@nUser, 0) = 0 then user_id() else @nUser end, @cValue);
