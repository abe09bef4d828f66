-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SET_TFD: the records (dictionary links) of a user's multi-valued setting: removes those listed in #TMP_DEL_LINKS,
-- adds those in #TMP_INS_LINKS (the caller creates both tables).
-- params: @cObj varchar, @cProp varchar, @cDict varchar, @nUser int = 0
delete from doc_setting_refers where object = @cObj and property = @cProp and users = @nUser
    and link in (select record from "#TMP_DEL_LINKS");
insert or ignore into doc_setting_refers (object, property, users, link)
    select @cObj, @cProp, @nUser, record from "#TMP_INS_LINKS";
