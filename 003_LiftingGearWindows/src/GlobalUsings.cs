global using SQLiteManager = Zentanor.RennoVo.SQLiteManager;
