-- A stand-in for SQL Server with the budget database, which can't be had here.
-- GET_OBJECT_FIELDS: the fields of an object in four tables: view (the columns of its list), edit (the fields of its
-- form, with the key field of its value), select (fields chosen from dictionaries), property (its properties).
-- @nVisible (1: only the visible fields) chooses nothing here.
-- params: @cObj varchar, @nVisible int = 1
select obj_code as OBJ_CODE, field_data as FIELD_DATA, title as TITLE, calias as CALIAS
from obj_fields where object = @cObj and kind = 'view' order by orders;
select obj_code as OBJ_CODE, class_name as CLASS_NAME, ifnull(attributes, '') as ATTRIBUTES, field_data as FIELD_DATA, title as TITLE, calias as CALIAS, field_key as FIELD_KEY
from obj_fields where object = @cObj and kind = 'edit' order by orders;
select obj_code as OBJ_CODE, field_data as FIELD_DATA
from obj_fields where object = @cObj and kind = 'select' order by orders;
select obj_code as PROP_CODE
from obj_fields where object = @cObj and kind = 'property' order by orders;
