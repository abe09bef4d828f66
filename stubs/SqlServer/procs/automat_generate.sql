-- A stand-in for SQL Server with the budget database, which can't be had here.
-- automat_generate: rebuilds the selection procedure of an operation automaton (here: notes the time), when the
-- automaton of that property allows it; DONE = 1 if rebuilt.
-- params: @nAutomat int, @cProperty varchar
update automats set generated = getdate() where link = @nAutomat and property = @cProperty and allow_sql = 1;
select changes() as DONE;
