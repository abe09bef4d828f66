-- A stand-in for SQL Server with the budget database, which can't be had here.
-- OBJ_CLASS_ID_M: a table-valued function: the objects of a class.
-- params: @cClass varchar
select o.link as LINK, o.code as CODE from obj_classes c join s_objects o on o.link = c.object where c.class = @cClass
