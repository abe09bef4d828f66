-- A stand-in for SQL Server with the budget database, which can't be had here.
-- m_get_squery_objects: the settings of a report for a user: its elements and the user's own
-- (filter, selections) with their object codes, then the values of those elements.
-- params: @nRep int, @nUser int
select ov.link, obj_code(ov.object) as obj_code, ov.name, ov.orders, ov.link_state
from object_var ov
where ov.link_self = @nRep
   or ov.link_self in (select f.link from object_var f where f.link_self = @nRep and f.users = @nUser)
order by ov.orders, ov.link;
select v.link_up, obj_code(v.property) as prop_code, v.value
from object_var_values v
where v.link_up in (select ov.link from object_var ov where ov.link_self = @nRep
                    or ov.link_self in (select f.link from object_var f where f.link_self = @nRep and f.users = @nUser))
  and (v.users is null or v.users = @nUser);
