create table contact (name nvarchar(100), email nvarchar(100), mob nvarchar(20), msg nvarchar(1000), date nvarchar(50));
create table cto (email nvarchar(100), mob nvarchar(20), date nvarchar(50));
