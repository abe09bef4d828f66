-- A stand-in for SQL Server with the budget database, which can't be had here.
-- get_val_rec_user: a table-valued function: the records (RECORD) of a user's multi-valued setting (0: the current user).
-- params: @cObj varchar, @cProp varchar, @nUser int
select link as RECORD from doc_setting_refers
where object = @cObj and property = @cProp and users = case when ifnull(@nUser, 0) = 0 then user_id() else @nUser end
