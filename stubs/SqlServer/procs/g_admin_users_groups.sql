-- A stand-in for SQL Server with the budget database, which can't be had here.
-- g_admin_users_groups: with @nFlagCode = 7, the users (NAME, UID).
-- params: @nFlagCode int
select name as NAME, uid as UID from s_users where @nFlagCode = 7 order by uid;
